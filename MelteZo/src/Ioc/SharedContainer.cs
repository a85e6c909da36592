/*
 * Builds the app's Autofac registrations. It first binds provider, service, store and factory
 * abstractions to concrete types, then registers every component and action type found among the
 * exported types of the loaded assemblies. Most bindings are singletons, so the store, router and
 * providers are shared across the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using MelteZo.Provider;
using MelteZo.Provider.Api.Remote;
using MelteZo.Provider.Core;
using MelteZo.Push.Service;
using MelteZo.Service;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Vue;
using MelteZo.Vue.Routing;
using VueSharp;
using VuexSharp;
using VuexSharp.Extension;

namespace MelteZo.Ioc
{
    public class SharedContainer : AutofacContainer
    {
        public void ConfigureContainer(ContainerBuilder builder)
        {
            // Delegates to BuildInternal, so an externally supplied ContainerBuilder gets the same
            // registrations.
            this.BuildInternal(builder);
        }

        protected override void BuildInternal(ContainerBuilder builder)
        {
            // Scans only the assemblies loaded at this moment; assemblies loaded later are not
            // searched for components or actions.
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            var allExportedTypes = new List<Type>();

            foreach (var assembly in allAssemblies)
            {
                // Dynamic assemblies are skipped because GetExportedTypes is not supported on
                // them, and any assembly whose exported types cannot be read is ignored by the
                // empty catch.
                if (!assembly.IsDynamic)
                {
                    try
                    {
                        var exportedTypes = assembly.GetExportedTypes();
                        allExportedTypes.AddRange(exportedTypes);
                    }
                    catch
                    { }
                }
            }

            builder.RegisterType<CatalogProviderMoFile>().As<CatalogProvider>().SingleInstance();
            builder.RegisterType<EmbeddedDirectionProviderConfiguration>().As<DirectionProvider>().SingleInstance();
            builder.RegisterType<LocaleProviderCurrent>().As<LocaleProvider>().SingleInstance();
            builder.RegisterType<AppConfigurationProviderHardCoded>().As<AppConfigurationProvider>().SingleInstance();
            builder.RegisterType<AnalyticsProviderMsAppCenter>().As<AnalyticsProvider>().SingleInstance();
            builder.RegisterType<CustomerCredentialsProviderApi>().As<CustomerCredentialsProvider>().SingleInstance();
            builder.RegisterType<UtilizerProviderPreferences>().As<UtilizerProvider>().SingleInstance();
            // AppConfigurationProvider is registered twice. Autofac resolves the last registration
            // by default, so a single resolve yields AppConfigurationProviderRemote, while
            // IEnumerable<AppConfigurationProvider> yields both.
            builder.RegisterType<AppConfigurationProviderRemote>().As<AppConfigurationProvider>().SingleInstance();
            builder.RegisterType<AgreementProviderApi>().As<AgreementProvider>().SingleInstance();
            builder.RegisterType<ServiceStationProviderApi>().As<ServiceStationProvider>().SingleInstance();
            builder.RegisterType<FuelConfigurationProviderHardCoded>().As<FuelConfigurationProvider>().SingleInstance();
            builder.RegisterType<EvConfigurationProviderHardCoded>().As<EvConfigurationProvider>().SingleInstance();
            builder.RegisterType<CurrencyProviderHardCoded>().As<CurrencyProvider>().SingleInstance();
            builder.RegisterType<FuelBrandProviderApi>().As<FuelBrandProvider>().SingleInstance();
            builder.RegisterType<EmbeddedServiceStationProviderApi>().As<EmbeddedServiceStationProvider>().SingleInstance();
            builder.RegisterType<EmbeddedFuelBrandProviderConfiguration>().As<EmbeddedFuelBrandProvider>().SingleInstance();
            builder.RegisterType<EmbeddedFuelTypeProviderConfiguration>().As<EmbeddedFuelTypeProvider>().SingleInstance();
            builder.RegisterType<SearchRadiusesProviderHardCoded>().As<SearchRadiusesProvider>().SingleInstance();
            builder.RegisterType<FuelCardProviderApi>().As<FuelCardProvider>().SingleInstance();
            builder.RegisterType<PlacesProviderGoogle>().As<PlacesProvider>().SingleInstance();
            builder.RegisterType<NavigatorGoogle>().As<Navigator>().SingleInstance();
            builder.RegisterType<RouteServiceStationsProviderFake>().As<RouteServiceStationProvider>().SingleInstance();
            builder.RegisterType<EmbeddedChargingTypeProviderConfiguration>().As<EmbeddedChargingTypeProvider>().SingleInstance();
            builder.RegisterType<EmbeddedConnectorTypeProviderConfiguration>().As<EmbeddedConnectorTypeProvider>().SingleInstance();
            builder.RegisterType<ChargingPriceProviderApi>().As<ChargingPriceProvider>().SingleInstance();

            builder.RegisterType<MelteZoRouter>().As<Router>().SingleInstance();
            builder.RegisterType<MelteZoStore>().AsSelf().SingleInstance();
            builder.RegisterType<BiometricAgentXPlatform>().As<BiometricAgent>().SingleInstance();
            builder.RegisterType<AccessControlMelteZo>().As<AccessControl>().SingleInstance();
            builder.RegisterType<ChargingPriceUpdater>().AsSelf().SingleInstance();
            // Without SingleInstance, Autofac's default applies and each resolve creates a new
            // updater, unlike the shared ChargingPriceUpdater above.
            builder.RegisterType<ChargingPointAvailabilityUpdater>().AsSelf();            
            builder.RegisterType<GeolocationAgentXPlatform>().As<GeolocationAgent>().SingleInstance();
            builder.RegisterType<ItineraryDirectionsProvider>().AsSelf().SingleInstance();

            builder.RegisterType<TriggerHandlerAirship>().As<ITriggerHandler>().SingleInstance();
            // TriggerAggregator and FuelCardTransactionsAggregator likewise get a new instance on
            // every resolve.
            builder.RegisterType<TriggerAggregator>().AsSelf();
            builder.RegisterType<StateProviderPreferencesAirship>().As<IStateProvider>().SingleInstance();
            builder.RegisterType<FuelCardTransactionsAggregator>().AsSelf();

            // These factories and the messenger are registered once each. The scanned types below
            // are keyed by their own type (AsSelf), not by an interface.
            builder.RegisterType<AutofacComponentFactory>().As<ComponentFactory>().SingleInstance();
            builder.RegisterType<MutationFactoryActivator>().As<MutationFactory>().SingleInstance();
            builder.RegisterType<AutofacActionFactory>().As<ActionFactory>().SingleInstance();
            builder.RegisterType<MessengerPopup>().As<Messenger>().SingleInstance();

            // IsAssignableFrom takes every exported subclass of Component; abstract ones are
            // filtered out below because Autofac cannot construct them.
            var allComponents = allExportedTypes.Where(t => typeof(Component).IsAssignableFrom(t));

            foreach (var component in allComponents)
            {
                if (!component.IsAbstract)
                {
                    // Each concrete component is a singleton, so every resolve of one component
                    // type returns the same instance along with its state.
                    builder.RegisterType(component).AsSelf().SingleInstance();
                }
            }

            // Candidate action types come from the same exported-type list, matched by
            // GetAllImplementingTypes against the open generic VuexSharp Action<,>.
            var allActions = typeof(VuexSharp.Action<,>).GetAllImplementingTypes(allExportedTypes);

            foreach (var action in allActions)
            {
                // Each action is a singleton, resolved by its concrete type.
                builder.RegisterType(action).AsSelf().SingleInstance();
            }
        }
    }
}
