/*
 * Extension methods that turn app events into analytics event objects and pass each to
 * AnalyticsProvider.TrackEvent. The events cover biometric setting changes, component appearances,
 * portal URI requests and service station detail requests. Each call tracks at most one event, and
 * the biometric check reads the current profile from the store first.
 */
using System;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Store;
using VueSharp;

namespace MelteZo.Extension
{
    public static class AnalyticsExtension
    {
        public const string EnableBiometryParameter = "Enabled";
        public const string DisableBiometryParameter = "Disabled";

        public static void RaiseBiometricConfigurationChanged(this string newConfiguration, MelteZoStore store, AnalyticsProvider analyticsProvider)
        {
            if (store.State?.ProfileState?.CurrentUtilizer is not Customer customer)
            {
                return;
            }

            // An event is sent only on a real change, and any value other than
            // EnableBiometryParameter counts as disabled. For example, ShouldUseBiometricLogin
            // true with "Enabled" gives true == true and returns, while with "Disabled" it gives
            // true == false and the event is sent.
            if (customer.ShouldUseBiometricLogin == (newConfiguration == EnableBiometryParameter))
            {
                return;
            }

            var biometricConfigurationChanged = new BiometricConfigurationChanged(newConfiguration);
            analyticsProvider.TrackEvent(biometricConfigurationChanged);
        }

        public static void RaiseComponentAppearing(this Component component, AnalyticsProvider analyticsProvider)
        {
            // The runtime type name is used, so a subclass reports its own name; a null component
            // gives null and no event.
            var componentName = component?.GetType().Name;

            if (componentName == null)
            {
                return;
            }

            var screenOpen = new ComponentAppearing(componentName);
            analyticsProvider.TrackEvent(screenOpen);
        }

        public static void RaiseVeltalixPortalRequested(this Uri uri, AnalyticsProvider analyticsProvider)
        {
            var portalRequestedEvent = new VeltalixPortalRequested(uri.ToString());
            analyticsProvider.TrackEvent(portalRequestedEvent);
        }

        public static void RaiseServiceStationDetailRequested(this DisplayServiceStation serviceStation, AnalyticsProvider analyticsProvider)
        {
            var serviceStationDetailEvent = new ServiceStationDetailRequested(serviceStation.Id, serviceStation.Name);
            analyticsProvider.TrackEvent(serviceStationDetailEvent);
        }
    }
}
