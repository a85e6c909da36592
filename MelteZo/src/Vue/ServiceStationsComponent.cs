/*
 * Drives a map page of nearby fuel stations or, when IsShowingEv is set, EV charging stations,
 * turning the callbacks of ServiceStationsPage into searches and page updates. OnMounted wires the
 * callbacks and starts Bootstrap, which runs once: disclaimer, filter panels, user location and
 * map centring, then a first search around the map anchor. Remote searches go through
 * SearchServiceStations into ActiveSearchContexts, and EnqueueServiceStationsSearchResult applies
 * a result only when no later-started search exists. ApplyServiceStationSearchResult and
 * FilterSortAndUpdate then convert, sort, filter and publish the stations, while LastSearchContext
 * and the per-mode filter buffers carry state between handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VueSharp;
using MelteZo.Store;
using MelteZo.Ux;
using MelteZo.Push;
using MelteZo.Service.Core;
using MelteZo.Provider.Core;
using MelteZo.Model;
using Maui.GoogleMaps;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.ApplicationModel;
using MelteZo.Extension;
using MelteZo.Service;
using MelteZo.Model.Core;
using MelteZo.Provider;
using NGettext;
using MelteZo.Xform;
using Microsoft.Maui.Storage;
using MelteZo.Push.Model;
using AirshipDotNet;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using MelteZo.Push.Service;

namespace MelteZo.Vue
{

	public class ServiceStationsComponent: TabbedComponent, LocalizableElement
	{

		/// <summary>
		/// Used by MustShowSearchInThisArea as 200 * 0.001 = 0.2 km, the distance within which the
		/// camera counts as having reached a programmatic map target.
		/// </summary>
		const int CompatibleVisibleRegionToleranceM = 200;

		/// <summary>
		/// Per-mode buffers of the last filter choices, written by UpdateLatestSearchConfiguration
		/// and HandleToggleMode and read back when HandleToggleMode switches into that mode; the EV
		/// buffer also decides which ordering tab is reselected after charging prices update.
		/// </summary>
		SearchFilterConfiguration _latestSrvSearchConfiguration;
		SearchFilterConfiguration _latestEvSearchConfiguration;

		/// <summary>
		/// Stations from the last applied search, or the single station picked in search;
		/// FilterSortAndUpdate sorts this list in place and hands it to
		/// EmbeddedServiceStationProvider, which is where selection, directions and detail handlers
		/// look stations up by id.
		/// </summary>
		List<DisplayServiceStation> CurrentFoundServiceStations { get; set; } = new List<DisplayServiceStation>();

		/// <summary>
		/// The stations actually drawn on the page; it is the same list instance as
		/// CurrentFoundServiceStations whenever no EV client-side filter applies.
		/// </summary>
		List<DisplayServiceStation> ClientSideFilteredServiceStations { get; set; } = new List<DisplayServiceStation>();

		/// <summary>
		/// Only stores the injected dependencies; nothing is loaded or shown until OnMounted runs.
		/// </summary>
		public ServiceStationsComponent
		(
			CatalogProvider catalogProvider,
			EmbeddedServiceStationProvider embeddedServiceStationProvider,
			EmbeddedFuelBrandProvider embeddedFuelBrandProvider,
			EmbeddedFuelTypeProvider embeddedFuelTypeProvider,
			SearchRadiusesProvider searchRadiusesProvider,	
			SafeAreaInsetsInfo safeAreaInsetsInfo,
			ServiceStationProvider serviceStationProvider,
			FuelCardProvider fuelCardProvider,
			AppConfigurationProvider appConfigurationProvider,
			GeolocationAgent geolocationAgent,
			AccessControl accessControl,
			Router router,
			Messenger messenger,
			UtilizerProvider utilizerProvider,
			MelteZoStore melteZoStore,
			SystemAppLevelSettings systemAppLevelSettings,
			PlacesProvider placesProvider,
			AnalyticsProvider analyticsProvider,
			Navigator navigator,
			RouteServiceStationProvider routeServiceStationProvider,
			ItineraryDirectionsProvider itineraryDirectionsProvider,
			EmbeddedChargingTypeProvider embeddedChargingTypeProvider,
			EmbeddedConnectorTypeProvider embeddedConnectorTypeProvider,
			ChargingPriceUpdater chargingPriceUpdater,
			ChargingPointAvailabilityUpdater chargingPointAvailabilityUpdater,
			ITriggerHandler triggerHandler,
			IStateProvider stateProvider
		)
		{

			// Providers

			CatalogProvider = catalogProvider;
			ServiceStationProvider = serviceStationProvider;
			AppConfigurationProvider = appConfigurationProvider;

			// Services
			GeolocationAgent = geolocationAgent;

			// Misc
			UtilizerProvider = utilizerProvider;
			FuelCardProvider = fuelCardProvider;
			AccessControl = accessControl;
			Router = router;
			MelteZoStore = melteZoStore;
			Messenger = messenger;
			SystemAppLevelSettings = systemAppLevelSettings;
			SafeAreaInsetsInfo = safeAreaInsetsInfo;

			EmbeddedFuelTypeProvider = embeddedFuelTypeProvider;
			SearchRadiusesProvider = searchRadiusesProvider;
			EmbeddedServiceStationProvider = embeddedServiceStationProvider;
			EmbeddedFuelBrandProvider = embeddedFuelBrandProvider;

			PlacesProvider = placesProvider;
			AnalyticsProvider = analyticsProvider;

			Navigator = navigator;		
			RouteServiceStationProvider = routeServiceStationProvider;
			ItineraryDirectionsProvider = itineraryDirectionsProvider;

			EmbeddedChargingTypeProvider = embeddedChargingTypeProvider;
			EmbeddedConnectorTypeProvider = embeddedConnectorTypeProvider;

			ChargingPriceUpdater = chargingPriceUpdater;
			ChargingPointAvailabilityUpdater = chargingPointAvailabilityUpdater;

			TriggerHandler = triggerHandler;
			StateProvider = stateProvider;

			// Every lock in this class uses this list instance as its monitor, so it is created
			// once here and later emptied with Clear rather than replaced.
			ActiveSearchContexts = new List<SearchContext> ();

		}

		CatalogProvider CatalogProvider { get; }

		ServiceStationProvider ServiceStationProvider { get; }

		AppConfigurationProvider AppConfigurationProvider { get; }

		GeolocationAgent GeolocationAgent { get; }

		UtilizerProvider UtilizerProvider { get; }

		MelteZoStore MelteZoStore { get; }

		FuelCardProvider FuelCardProvider { get; }

		AccessControl AccessControl { get; }

		Router Router { get; }

		Messenger Messenger { get; }

		SystemAppLevelSettings SystemAppLevelSettings { get; }

		EmbeddedFuelTypeProvider EmbeddedFuelTypeProvider { get; }

		SafeAreaInsetsInfo SafeAreaInsetsInfo { get; }

		EmbeddedServiceStationProvider EmbeddedServiceStationProvider { get; }

		SearchRadiusesProvider SearchRadiusesProvider { get; }

		EmbeddedFuelBrandProvider EmbeddedFuelBrandProvider { get; }

		PlacesProvider PlacesProvider { get; }

		AnalyticsProvider AnalyticsProvider { get; }

		ItineraryDirectionsProvider ItineraryDirectionsProvider { get;  }

		EmbeddedChargingTypeProvider EmbeddedChargingTypeProvider { get; }

		EmbeddedConnectorTypeProvider EmbeddedConnectorTypeProvider { get; }

		ChargingPriceUpdater ChargingPriceUpdater { get; }

		ChargingPointAvailabilityUpdater ChargingPointAvailabilityUpdater { get; }

		ITriggerHandler TriggerHandler { get; }

		IStateProvider StateProvider { get; }

		Navigator Navigator { get; }
	
		RouteServiceStationProvider RouteServiceStationProvider { get; }

		/// <summary>
		/// Assigned through OwnLayout; most calls on it use ?. because handlers can run while it is
		/// still null.
		/// </summary>
		ServiceStationsPage ServiceStationsPage { get; set; }

		/// <summary>
		/// Null until CheckGeolocationStatus runs during BootstrapMap.
		/// </summary>
		GeolocationStatus? GeolocationStatus { get; set; }

		/// <summary>
		/// Assigned by BootstrapMap, first with the configured fallback centre;
		/// BootstrapServiceStations, HandleGetPlaces, HandleGetServiceStations and
		/// HandleCenterMapInUserLocation read its members directly, so they depend on BootstrapMap
		/// having assigned it.
		/// </summary>
		UtilizerLocations UtilizerLocations { get; set; }

		/// <summary>
		/// The failed search kept for HandleRetry; set on a failed result and cleared by the next
		/// successful one.
		/// </summary>
		SearchContext? RetryContext { get; set; }

		/// <summary>
		/// Holds the answer of the location disclosure popup shown by HandleActivateLocalization.
		/// </summary>
		bool WereDeviceSettingsOpened { get; set; }

		/// <summary>
		/// Set before Bootstrap's first await, so a second call made while the first is still
		/// running returns at once.
		/// </summary>
		bool DidBootstrap { get; set;  }

		/// <summary>
		/// Lets search entry, directions and panel dismissal deselect the current pin; cleared by
		/// HandleServiceStationDeselected.
		/// </summary>
		string CurrentSelectedServiceStationId { get; set;  }

		/// <summary>
		/// The last search whose result was applied (successful or not) or the single station
		/// chosen in search; its filter configuration, centre and trigger drive later filter,
		/// search-in-area and re-centre decisions.
		/// </summary>
		SearchContext? LastSearchContext { get; set; }

		/// <summary>
		/// Remote searches started but not yet resolved, plus their completed replacements, used to
		/// drop results that arrive out of order.
		/// </summary>
		List<SearchContext> ActiveSearchContexts { get; set; }

		bool IsInSearchContext { get; set; }

		/// <summary>
		/// Starts false, so the page opens in fuel mode; flipped only by HandleToggleMode, and it
		/// selects both the provider call and whether client-side filtering applies.
		/// </summary>
		bool IsShowingEv { get; set; }

		/// <summary>
		/// Set by address-search and user-location camera moves; while it is set
		/// MustShowSearchInThisArea keeps the search-in-area button hidden.
		/// </summary>
		MapUpdateContext? CurrentMapUpdateContext { get; set; }

		/// <summary>
		/// The setter uses as, so assigning any other kind of element leaves ServiceStationsPage
		/// null.
		/// </summary>
		public override VisualElement OwnLayout 
		{ 
			get { return this.ServiceStationsPage; } 
			set { this.ServiceStationsPage = value as ServiceStationsPage; } 
		}

		public override Task OnDestroyed()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Configure runs only when the page exists and reports it is not yet configured; a null
		/// page makes the comparison false and skips it. Bootstrap is also passed as a callback,
		/// and its DidBootstrap guard keeps the two entry points from bootstrapping twice.
		/// </summary>
		public override async Task OnMounted(object state)
		{

			if (ServiceStationsPage?.WasLayoutConfigured == false)
			{
				await this.ServiceStationsPage.Configure
				(
					AppConfigurationProvider,
					CatalogProvider,
					AnalyticsProvider,
					this.SafeAreaInsetsInfo,
					this.ChargingPriceUpdater,
					HandleHeaderCardDropdownTapped,
					HandleHeaderLoginButtonClicked,
					HandleServiceStationSelected,
					HandleServiceStationDeselected,
					HandleMapVisibleRegionChanged,
					Bootstrap,
					HandleActivateLocalization,
					HandleRetry,
					HandleShowDirections,
					HandleDeselectServiceStation,
					HandleSearchInThisArea,
					HandleSearchBarBackIconTapped,
					HandleFilterChanged,
					HandleSearchStateChanged,
					HandleGetPlaces,
					HandleGetServiceStations,
					HandleShowFoundPlace,
					HandleShowFoundServiceStation,
					HandleCenterMapInUserLocation,
					HandleEnterItineraryContext,
					HandleOpenDirections,
					HandleToggleMode
				);
			}

			// Both are started without awaiting, so OnMounted returns before the header and
			// bootstrap work finish; on later mounts Bootstrap returns immediately, but the header
			// is rebuilt each time.
			BootstrapHeader();
			Bootstrap();

		}

		public override Task OnMounting()
		{
			return Task.CompletedTask;
		}

		public override void ConfigureLayout()
		{		
		}

		public void ApplyLocalization(ICatalog catalog)
		{
			ServiceStationsPage?.ApplyLocalization(catalog);
		}

		/// <summary>
		/// Stores a new SearchFilterConfiguration rather than sfc itself, so later changes to
		/// sfc.SearchType (the Cheap to Near switch made by its callers) leave the buffer
		/// unchanged; the id collections are assigned, not copied.
		/// </summary>
		void UpdateLatestSearchConfiguration () 
		{

			// The current configuration is the last search's filter object when there is one,
			// otherwise whatever the panels show; null leaves both buffers untouched.
			var sfc = this.GetCurrentFilterConfiguration();
			
			if (sfc == null)
				return;

			if (this.IsShowingEv)
			{
				this._latestEvSearchConfiguration = new SearchFilterConfiguration () 
				{
					SearchType = sfc.SearchType,
					FuelTypeIds = sfc.FuelTypeIds,
					FuelBrandIds = sfc.FuelBrandIds,
					ChargingTypeIds = sfc.ChargingTypeIds,
					ConnectorTypeIds = sfc.ConnectorTypeIds,
					SearchRadiusId = sfc.SearchRadiusId,
					FuelTypeOrderId = sfc.FuelTypeOrderId,
					IsEvSearch = sfc.IsEvSearch
				};
			}
			else
			{
				this._latestSrvSearchConfiguration = new SearchFilterConfiguration () 
				{
					SearchType = sfc.SearchType,
					FuelTypeIds = sfc.FuelTypeIds,
					FuelBrandIds = sfc.FuelBrandIds,
					ChargingTypeIds = sfc.ChargingTypeIds,
					ConnectorTypeIds = sfc.ConnectorTypeIds,
					SearchRadiusId = sfc.SearchRadiusId,
					FuelTypeOrderId = sfc.FuelTypeOrderId,
					IsEvSearch = sfc.IsEvSearch
				};
			}
		}

		/// <summary>
		/// Applies availability changes reported for the current stations: each change is matched
		/// to a station by ServiceStationId and to a charging point by ConnectorId, after which the
		/// connector type's status is recomputed and the pins of touched stations are replaced.
		/// </summary>
		async void UpdateAvailabilities () 
		{
			var changedAvailabilities = await ChargingPointAvailabilityUpdater.GetChangedAvailabilities(CurrentFoundServiceStations);

			var servicesStationsToChange = new List<DisplayServiceStation>();

			foreach (var changedAvailability in changedAvailabilities)
			{
				var serviceStation = CurrentFoundServiceStations.FirstOrDefault(x => x.Id == changedAvailability.ServiceStationId);
			
				if (serviceStation?.ChargingStations != null) 
				{
			
					foreach (var chargingStation in serviceStation.ChargingStations) 
					{
						// A copy of the points, so the index loop below can walk them while
						// statuses are changed.
						var chargingPoints = chargingStation.ChargingPoints.ToList();

						for (var i = 0; i < chargingPoints.Count; i++)
						{
							var chargingPoint = chargingPoints[i];
							if (chargingPoint.Id == changedAvailability.ConnectorId) 
							{
								// A point whose connector type is not listed on its charging
								// station gets no status update at all.
								var connectorType = chargingStation.ConnectorTypes.FirstOrDefault(x => x.Id == chargingPoint.ConnectorTypeId);
								if (connectorType != null)
								{
									chargingPoint.Status = changedAvailability.Status;
									// Recomputed from every point of this charging station sharing
									// the connector type, so one busy point marks the whole type
									// busy.
									connectorType.Status = GetAggregateChargingPointStatus(
										chargingStation.ChargingPoints.Where(x => x.ConnectorTypeId == connectorType.Id));
									chargingPoints[i] = chargingPoint;

									try 
									{
										// Exceptions thrown by status-changed subscribers are
										// swallowed so the remaining changes are still applied.
										serviceStation.RaiseStatusChanged();
									} 
									catch {}

									// Added once per matched point, so a station can appear
									// several times in the list passed to ReplacePins.
									servicesStationsToChange.Add(serviceStation);
								}
							}
						}
					}
				}
			}

			ServiceStationsPage?.ReplacePins(servicesStationsToChange);
		}
	
		/// <summary>
		/// Busy takes precedence, then available, otherwise none. Example: [AVAILABLE, BUSY] gives
		/// BUSY, [AVAILABLE, NONE] gives AVAILABLE, and an empty sequence gives NONE.
		/// </summary>
		static int GetAggregateChargingPointStatus (IEnumerable<DisplayChargingPoint> chargingPoints)
		{
			var chargingPointList = chargingPoints.ToList();

			if (chargingPointList.Any(x => x.Status == (int)ChargingPointStatus.BUSY))
				return (int)ChargingPointStatus.BUSY;

			if (!chargingPointList.Any(x => x.Status == (int)ChargingPointStatus.AVAILABLE))
				return (int)ChargingPointStatus.NONE;

			return (int)ChargingPointStatus.AVAILABLE;
		}

		/// <summary>
		/// Does nothing when no failed search is stored; otherwise it hides the error first and
		/// only re-runs the search for the Bootstrap trigger, the other known triggers just dismiss
		/// the error, and an unknown trigger throws.
		/// </summary>
		Task HandleRetry () 
		{
			if (RetryContext == null)
				return Task.CompletedTask;

			this.ServiceStationsPage?.HideNearbyPageLoadingError(true);

			switch (RetryContext.Value.Trigger) 
			{

				case SearchTrigger.Bootstrap:
					this.BootstrapServiceStations();
					break;
				case SearchTrigger.PlaceResult:
				case SearchTrigger.ServiceStationResult:
				case SearchTrigger.SingleServiceStationResult:
				case SearchTrigger.SearchInThisArea:
				case SearchTrigger.Filter:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// System settings are opened only when the disclosure popup reports that the user chose to
		/// go there.
		/// </summary>
		async Task HandleActivateLocalization () 
		{
			this.WereDeviceSettingsOpened = await this.Messenger.PresentLocationDisclosurePopup();

			if (this.WereDeviceSettingsOpened)
			{
				this.SystemAppLevelSettings.Open();
			}
		}

		/// <summary>
		/// Loads the search radii in km and the embedded fuel, brand, charging and connector
		/// catalogues and feeds them with the mode's initial configuration into the filter panels.
		/// </summary>
		async Task InitializePanels () 
		{

			var searchRadii = await SearchRadiusesProvider.GetSearchRadiuses("km");

			var fuelTypes = await this.EmbeddedFuelTypeProvider.GetFuelTypes();
			var fuelBrands = await this.EmbeddedFuelBrandProvider.GetFuelBrands();

			var chargingTypes = await this.EmbeddedChargingTypeProvider.GetChargingTypes();
			var connectorTypes = await this.EmbeddedConnectorTypeProvider.GetConnectorTypes();

			// The "*" entries are dropped from the option lists; elsewhere "*" in a selected id
			// list is read as "no filter" by GetFilteredServiceStations.
			fuelTypes = fuelTypes.Where(i => i.Id != "*").ToList();
			fuelBrands = fuelBrands.Where(i => i.Id != "*").ToList();
			
			chargingTypes = chargingTypes.Where(i => i.Id != "*").ToList();
			connectorTypes = connectorTypes.Where(i => i.Id != "*").ToList();

			var initialFilterConfiguration = await this.EmbeddedServiceStationProvider.GetInitialSearchFilterConfiguration(this.IsShowingEv);

			// Without an initial configuration or a page the panels stay uninitialized and no
			// error is shown.
			if (initialFilterConfiguration != null && this.ServiceStationsPage != null) 
			{
				await this.ServiceStationsPage.InitializePanels (initialFilterConfiguration, false, fuelTypes, fuelBrands, chargingTypes, connectorTypes, searchRadii, NearbyPagePanelVisualState.Default);
			}

		}

		/// <summary>
		/// Order matters here: the panels are filled before the map, and BootstrapMap must finish
		/// before BootstrapServiceStations because the latter needs
		/// UtilizerLocations.MapAnchorLocation.
		/// </summary>
		async Task Bootstrap () 
		{

			if (this.DidBootstrap)
				return;

			this.DidBootstrap = true;

			// Bootstrap secondary components.

#pragma warning disable CS4014
			this.HandleDisclaimer ();
#pragma warning restore CS4014

			await this.InitializePanels();

			// On Android the quick sign-in runs here on the main thread and refreshes the header
			// without blocking bootstrap; other platforms do the quick sign-in inside
			// BootstrapHeader instead.
			if(DeviceInfo.Platform == DevicePlatform.Android)
			{
#pragma warning disable CS4014
				MainThread.InvokeOnMainThreadAsync(async () =>
				{
					await this.AccessControl.ChanceToQuickSignin();
					await this.BootstrapHeader();
				});
#pragma warning restore CS4014
			}

			await this.BootstrapMap();

			// Not awaited; it is async void, so the search finishes after Bootstrap returns and
			// push notifications are enabled below.
			BootstrapServiceStations();

			// Push
			Airship.Instance.UserNotificationsEnabled = true;

		}

		/// <summary>
		/// Issues the first remote search around the map anchor with the mode's initial filters,
		/// asking for at most MaxNumberOfServiceStationsInHomePage stations.
		/// </summary>
		async void BootstrapServiceStations () 
		{

			// Ensure map has initialized with a center before attempting to bootstrap service stations.
			if (this.UtilizerLocations.MapAnchorLocation == null)
				return;		

			var configuration = await this.AppConfigurationProvider.GetAppConfiguration();
			var initialFilterConfiguration = await this.EmbeddedServiceStationProvider.GetInitialSearchFilterConfiguration(this.IsShowingEv);

			var ctx = new SearchContext (DateTimeOffset.Now, null, SearchTrigger.Bootstrap, this.UtilizerLocations.MapAnchorLocation, initialFilterConfiguration, numberOfRequestedResults: configuration.MaxNumberOfServiceStationsInHomePage);

			this.SearchServiceStations(ctx, false);
		}

		/// <summary>
		/// Writes the sort order and search radius back to the profile only when there is a
		/// profile, a configuration and a radius id, and only when either value differs from what
		/// the profile holds.
		/// </summary>
		async Task PersistFilterRelatedPreferences (SearchFilterConfiguration filterConfiguration) 
		{

			var currentUtilizer = this.MelteZoStore.State?.ProfileState?.CurrentUtilizer;

			if (filterConfiguration != null && currentUtilizer != null)
			{
				var sortType = filterConfiguration.FuelTypeOrderId;

				if (filterConfiguration.SearchRadiusId != null) 
				{
					var searchRadius = await this.SearchRadiusesProvider.GetSearchRadius(filterConfiguration.SearchRadiusId);

					// The radius value is compared against the profile's ServiceStationDistanceKm,
					// so selecting the radius already stored causes no profile write unless the
					// sort order changed.
					if (currentUtilizer.FuelTypeOrderId != sortType || currentUtilizer.ServiceStationDistanceKm != searchRadius.Value) 
					{
						var updatedUtilizer = currentUtilizer.WithFilterRelatedPreferences(searchRadius.Value, sortType);
					
						// Both the persisted profile and the store are updated so that later reads
						// from either see the same preferences.
						this.UtilizerProvider.SetUtilizer(updatedUtilizer);
						this.MelteZoStore.Commit("SetCurrentUtilizer", updatedUtilizer);
					}
				}
			}	
		}

		/// <summary>
		/// The last search's configuration object is returned by reference, so a caller that
		/// changes its SearchType also changes the configuration held by LastSearchContext.
		/// </summary>
		SearchFilterConfiguration GetCurrentFilterConfiguration () 
		{
			return this.LastSearchContext?.SearchFilterConfiguration ?? this.ServiceStationsPage?.GetFiltersConfigurationFromPanels();
		}

		/// <summary>
		/// Client-side EV filtering: returns null (show all) outside EV mode or before any search,
		/// otherwise the stations matching both the connector and the charging type filters.
		/// Example: S1 has connector X and charging type Y, S2 has connector Z; connectors ["x"]
		/// with charging types ["*"] returns [S1], and with no connector filter either it returns
		/// null.
		/// </summary>
		List<DisplayServiceStation> GetFilteredServiceStations (SearchContext ctx)
		{
			if (!IsShowingEv || LastSearchContext == null)
			{
				return null;
			}

			// Both start as the full list so that, when only one filter applies, the intersection
			// at the end equals that filter's result.
			var connectorFilterResults = CurrentFoundServiceStations;
			var chargingFilterResults = CurrentFoundServiceStations;
			var shouldFilterByChargingType = false;

			var connectorTypes = ctx.SearchFilterConfiguration?.ConnectorTypeIds?.ToList();

			// An empty connector list or one containing "*" means no connector filtering.
			if (connectorTypes != null && connectorTypes.Count != 0 && !connectorTypes.Contains("*"))
			{
				shouldFilterByChargingType = true;

				connectorFilterResults = new List<DisplayServiceStation>();
			
				foreach (var x in CurrentFoundServiceStations)
				{
					if (x.ConnectorTypes != null)
					{
						// A station matches if any of its connector type ids equals any selected
						// id, ignoring case; stations without connector types are excluded.
						if(x.ConnectorTypes.Select(x => x.Id).Any(a => connectorTypes.Any(b => string.Compare(a, b, StringComparison.OrdinalIgnoreCase) == 0)))
						{
							connectorFilterResults.Add(x);
						}
					}
				}
			}

			// With a connector filter and no charging types, only the connector matches are
			// returned. With no filter at all, null comes back, so the caller shows all
			// stations.
			if (ctx.SearchFilterConfiguration?.ChargingTypeIds == null)
			{
				return shouldFilterByChargingType
					? connectorFilterResults.Where(x => chargingFilterResults.Contains(x)).ToList()
					: null;
			}

			var chargingTypes = ctx.SearchFilterConfiguration.ChargingTypeIds.ToList();

			// An empty charging type list or one containing "*" disables that filter, just as for
			// connectors.
			if (chargingTypes.Count == 0 || chargingTypes.Contains("*"))
			{
				return shouldFilterByChargingType
					? connectorFilterResults.Where(x => chargingFilterResults.Contains(x)).ToList()
					: null;
			}

			shouldFilterByChargingType = true;

			chargingFilterResults = new List<DisplayServiceStation>();
		
			foreach (var x in CurrentFoundServiceStations)
			{
				if (x.ChargingTypes != null)
				{
					// Same any-to-any, case-insensitive match as for connectors; stations without
					// charging types are excluded.
					if(x.ChargingTypes.Select(x => x.Id).Any(a => chargingTypes.Any(b => string.Compare(a, b, StringComparison.OrdinalIgnoreCase) == 0)))
					{
						chargingFilterResults.Add(x);
					}
				}
			}

			// Both lists hold the same instances drawn from CurrentFoundServiceStations, so
			// Contains finds them and the result keeps that list's order.
			return shouldFilterByChargingType
				? connectorFilterResults.Where(x => chargingFilterResults.Contains(x)).ToList()
				: null;
		}

		/// <summary>
		/// Null from the filter means every found station is shown, as the same list instance.
		/// </summary>
		void ApplyClientSideFilter(SearchContext ctx)
		{
			var filterResults = GetFilteredServiceStations(ctx);

			if (filterResults != null)
			{
				ClientSideFilteredServiceStations = filterResults;
			}
			else
			{
				ClientSideFilteredServiceStations = CurrentFoundServiceStations;
			}
		}

		/// <summary>
		/// Two paths: client-side-only and ordering requests just re-sort and re-filter the
		/// stations already loaded, leaving LastSearchContext and ActiveSearchContexts untouched;
		/// everything else registers the context and queries the provider.
		/// </summary>
		async void SearchServiceStations(SearchContext ctx, bool shouldOnlyApplyClientSideFilter, bool isOrderingRequest = false)
		{
			if (shouldOnlyApplyClientSideFilter || isOrderingRequest)
			{
				await this.FilterSortAndUpdate(ctx);
				return;
			}
			else 
			{
				lock (this.ActiveSearchContexts)
				{
					// Taken under the same lock as the Add so that concurrent searches see a
					// consistent list when working out which panel state to restore later.
					var arbitratedPanelVisualState = GetArbitratedPanelVisualState();

					ctx = ctx.WithNearbyPagePanelVisualState(arbitratedPanelVisualState);
					this.ActiveSearchContexts.Add(ctx);
				}
			}
			if (!isOrderingRequest && this.ServiceStationsPage != null)
				await this.ServiceStationsPage.SetNearbyPagePanelVisualState(NearbyPagePanelVisualState.Collapsed, false);

			// The loader stays visible until ApplyServiceStationSearchResult hides it, whether the
			// search succeeds or fails.
			this.ServiceStationsPage?.SetSearchInThisAreaVisibility(false);
			this.ServiceStationsPage?.SetLoaderVisibility(true);

			// Without a radius id, or in fuel mode without fuel type ids, no provider call is made
			// and the context is enqueued as it was; unless its CallResult is Successful the page
			// then shows the loading error.
			if (ctx.SearchFilterConfiguration?.SearchRadiusId != null)
			{
				
				var searchRadius = await this.SearchRadiusesProvider.GetSearchRadius(ctx.SearchFilterConfiguration.SearchRadiusId);

				if (IsShowingEv)
				{
					var ctxAndResult = await this.ServiceStationProvider.GetChargingStations(ctx.Center.Latitude, ctx.Center.Longitude, searchRadius.Value, 1, ctx.NumberOfRequestedResult);
					ctx = ctx.WithResults(DateTimeOffset.Now, ctxAndResult.CallResult, ctxAndResult.ServiceStations);
				}
				else if (ctx.SearchFilterConfiguration.FuelTypeIds != null)
				{
					// Only the first selected fuel type is sent to the provider, together with all
					// selected brand ids.
					var ctxAndResult = await this.ServiceStationProvider.GetServiceStations(ctx.Center.Latitude, ctx.Center.Longitude, searchRadius.Value, 1, ctx.NumberOfRequestedResult, ctx.SearchFilterConfiguration.FuelBrandIds, ctx.SearchFilterConfiguration.FuelTypeIds.FirstOrDefault());
					ctx = ctx.WithResults(DateTimeOffset.Now, ctxAndResult.CallResult, ctxAndResult.ServiceStations);
				}
			}

			this.EnqueueServiceStationsSearchResult(ctx);

		}

		/// <summary>
		/// Records a completed search and applies it only if no registered context started later.
		/// Example: A starts at t1 and B at t2; B completes first and is applied; when A completes,
		/// B's later start time makes A discarded, and with nothing pending the list is cleared.
		/// </summary>
		async void EnqueueServiceStationsSearchResult(SearchContext ctx)
		{

			var applyUpdate = false;

			lock (this.ActiveSearchContexts)
			{
				// Casting to the nullable type makes FirstOrDefault return null instead of a
				// default SearchContext when no entry has this Id.
				var currentActiveContext = this.ActiveSearchContexts.Where(c => c.Id == ctx.Id).Cast<SearchContext?>().FirstOrDefault();
				if (currentActiveContext != null)
				{
					var index = this.ActiveSearchContexts.IndexOf(currentActiveContext.Value);
					this.ActiveSearchContexts[index] = ctx;
				}

				var moreRecentCompletedContext = this.ActiveSearchContexts.Where(c => c.SearchStartTime > ctx.SearchStartTime).Cast<SearchContext?>().FirstOrDefault();

				if (moreRecentCompletedContext == null)
				{
					applyUpdate = true;
				}
				
				// When no other context is pending, remove all context entries.

				var hasPending = this.ActiveSearchContexts.Where(c => c.CallResult == null).Cast<SearchContext?>().Any();

				// The list is emptied only once every entry has a CallResult, so start times of
				// still-running searches remain available for the check above.
				if (!hasPending)
				{
					this.ActiveSearchContexts.Clear();
				}
		
			}

			// Applied outside the lock because applying awaits catalogue, configuration and page
			// calls.
			if (applyUpdate)
			{
				await this.ApplyServiceStationSearchResult(ctx);
			}
		}

		/// <summary>
		/// LastSearchContext is replaced even when the search failed, so a later filter change or
		/// search-in-area starts from this search's centre and filters.
		/// </summary>
		async Task ApplyServiceStationSearchResult (SearchContext ctx) 
		{

			// Assign ctx has the last completed search, which happens when panning or doing a new search for service stations.

			this.LastSearchContext = ctx;

			this.ServiceStationsPage?.SetLoaderVisibility(false);

			if (ctx.CallResult == CallResult.Successful)
			{

				if (ctx.NearbyPagePanelVisualState != null) 
				{
					// Default is presented as Normal; any other stored state, such as the one
					// inherited through GetArbitratedPanelVisualState, is restored as it was.
					var presentationState = ctx.NearbyPagePanelVisualState != NearbyPagePanelVisualState.Default ? ctx.NearbyPagePanelVisualState.Value : NearbyPagePanelVisualState.Normal;
					if (this.ServiceStationsPage != null)
						await this.ServiceStationsPage.SetNearbyPagePanelVisualState(presentationState, true);
				}

				this.RetryContext = null;

				var catalog = await this.CatalogProvider.GetLocalCatalog();

				var configuration = await this.AppConfigurationProvider.GetAppConfiguration();

				// Prices older than ObsoletePricePastDays days are treated as obsolete during
				// conversion; for example a value of 7 gives a span of seven days.
				var obsoletePriceSpan = TimeSpan.FromDays(configuration.ObsoletePricePastDays);

				this.CurrentFoundServiceStations = ctx.Results.ToDisplayServiceStations(this.IsShowingEv, catalog, obsoletePriceSpan).ToList();
				// Reset to the full list before FilterSortAndUpdate, which replaces it with the
				// filtered list when an EV filter applies.
				this.ClientSideFilteredServiceStations = this.CurrentFoundServiceStations;

				ServiceStationDataInjector.InjectDistance(this.UtilizerLocations, this.CurrentFoundServiceStations, ctx);
				ServiceStationDataInjector.InjectNames(this.CurrentFoundServiceStations, catalog);
				// Stations are first marked as loading; the background price update that follows
				// runs only in EV mode.
				ServiceStationDataInjector.InjectLoadingStatus(this.CurrentFoundServiceStations, true, false);

				await this.FilterSortAndUpdate(ctx);

#pragma warning disable 4014
				// Runs off the calling flow so the page shows results before charging prices
				// arrive.
				Task.Run(async () => 
				{
					await UpdateChargingPrices();

					// _latestEvSearchConfiguration serves as a buffer mechanism for requests
					// to change the tabs when we have updated charging prices. If those are present,
					// we select the sorting tab after the initial search and leave _latestEvSearchConfiguration
					// uninitialized.

					if (IsShowingEv &&
						this._latestEvSearchConfiguration != null && 
						this._latestEvSearchConfiguration.SearchType != SearchType.Cheap)
					{
						// Keep the last search config updated.
	
						if (this.LastSearchContext.Value.SearchFilterConfiguration != null)
						{
							// LastSearchContext is a struct value, but its
							// SearchFilterConfiguration is a shared object, so this assignment
							// changes the configuration that later filter and search calls read.
							this.LastSearchContext.Value.SearchFilterConfiguration.SearchType = this._latestEvSearchConfiguration.SearchType;
						}

						// Waits 350 ms before selecting the tab on the main thread, after the
						// results were pushed to the page.
						await Task.Delay(350);

						await MainThread.InvokeOnMainThreadAsync(() =>
						{
							ServiceStationsPage?.SelectOrderingTab (this._latestEvSearchConfiguration.SearchType, true);
						});
					}
				});
#pragma warning restore 4014
			}
			else if (this.ServiceStationsPage != null)
			{

				// Failure path with a page: the panel collapses, the context is kept for
				// HandleRetry and the loading error replaces the info banner.
				await this.ServiceStationsPage.SetNearbyPagePanelVisualState(NearbyPagePanelVisualState.Collapsed, false);

				this.RetryContext = ctx;
				await this.ServiceStationsPage.HideNearbyPageInfo(false);
				this.ServiceStationsPage.ShowNearbyPageLoadingError(true);
			}
			
		}

		/// <summary>
		/// Sorting runs before filtering, and the filter walks CurrentFoundServiceStations in
		/// order, so the displayed subset keeps the sort order.
		/// </summary>
		async Task FilterSortAndUpdate (SearchContext ctx)	
		{

			var sortType = ctx.SearchFilterConfiguration?.FuelTypeOrderId;

			var configuration = await this.AppConfigurationProvider.GetAppConfiguration();

			// Without a configuration or a FuelTypeOrderId the list keeps the order it already
			// had.
			if (ctx.SearchFilterConfiguration != null && sortType != null)
			{
				var displayServiceStationComparer = new DisplayServiceStationComparer (ctx.SearchFilterConfiguration.SearchType, sortType, configuration.ObsoletePricePastDays);
				this.CurrentFoundServiceStations.Sort (displayServiceStationComparer);
			}	
			
			this.ApplyClientSideFilter(ctx);

			// The provider receives the full sorted list, not the filtered one, so id lookups can
			// still find stations that the EV filter hides.
			this.EmbeddedServiceStationProvider.SetServiceStations(this.CurrentFoundServiceStations);

			this.ServiceStationsPage?.Update(this.ClientSideFilteredServiceStations);	
		}

		/// <summary>
		/// Initializes the map, sets a fallback location, checks and possibly requests location
		/// permission, upgrades to the real location when allowed, and finally centres the map on
		/// UtilizerLocations.MapCenterPosition.
		/// </summary>
		async Task BootstrapMap()
		{	
			if (this.ServiceStationsPage != null)
			{
				var visibleRegion = await this.ServiceStationsPage.GetBootstrapVisibleRegion();
				// The Bootstrap trigger only initializes the page; the visible region is not used
				// by EnqueueMapUpdate for this trigger.
				await this.EnqueueMapUpdate(new MapUpdateContext(visibleRegion, MapUpdateTrigger.Bootstrap));
				await this.ServiceStationsPage.HideNoLocalizationInfo(false);
			}

			// Request location permission.

			this.UtilizerLocations = await this.GetBootstrapUtilizerLocation(false);
		
			await this.CheckGeolocationStatus();	

			// Both permission granted and location services enabled are required; any other
			// combination takes the no-location branch.
			if (this.GeolocationStatus is { LocationWhenInUsePermissionStatus: ServicePermissionStatus.Granted, IsGeolocationEnabled: true })
			{
				// Signal user for the presence of their location in the homepage.

				var currentUtilizer = this.MelteZoStore.State?.ProfileState?.CurrentUtilizer;

				// The location tip is shown only once per profile; the flag is stored before the
				// banner is shown.
				if (currentUtilizer != null && !currentUtilizer.DidSeeServiceStationTip)
				{
					var updatedUtilizer = currentUtilizer.WithDidSeeServiceStationTip (true);
					this.UtilizerProvider.SetUtilizer (updatedUtilizer);
					this.MelteZoStore.Commit ("SetCurrentUtilizer", updatedUtilizer);

					this.ServiceStationsPage?.ShowNearbyPageInfo (true);
				}

				// Fetch dirty user location in case some tasks have timed out during app startup.

				this.UtilizerLocations = await this.GetTransientUtilizerLocations();
			
				// The last-known location assigned just before is replaced by a fresh fix, or
				// again by the transient locations when the fix comes back null.
				this.UtilizerLocations = await this.GetActualUtilizerLocations();

				this.ServiceStationsPage?.Update(true);
		
			}
			else
			{
				// Either notDetermined, restricted or denied, or the device's location is off.

				this.ServiceStationsPage?.ShowNoLocalizationInfo(true);
				this.ServiceStationsPage?.Update(false);
			}

			// Center map in anchor localization.

			var appConfiguration = await this.AppConfigurationProvider.GetAppConfiguration ();

			// Uses DefaultMapRadiusM metres as the radius; the UserLocation trigger also sets
			// CurrentMapUpdateContext, keeping the search-in-area button hidden until the camera
			// settles near this centre.
			var mapAnchorVisibleRegion = MapSpan.FromCenterAndRadius(this.UtilizerLocations.MapCenterPosition, Distance.FromMeters(appConfiguration.DefaultMapRadiusM));
			await this.EnqueueMapUpdate(new MapUpdateContext(mapAnchorVisibleRegion, MapUpdateTrigger.UserLocation));
		}

		/// <summary>
		/// Gathers the sign-in state, card count, favourite card and its balance, reusing the store
		/// when cards or balance are already loaded, and always initializes the header, on error
		/// with whatever was gathered before the failure.
		/// </summary>
		async Task BootstrapHeader() 
		{

			bool isUserSignedIn = false;
			bool hasMoreThanOneCard = false;
			DisplayFuelCard favoriteFuelCard = null;
			DisplayFuelCardBalance favoriteCardBalance = null;

			try
			{

				if (DeviceInfo.Platform != DevicePlatform.Android)
				{
					await AccessControl.ChanceToQuickSignin();
				}

				var catalog = await CatalogProvider.GetLocalCatalog ();

				isUserSignedIn = AccessControl.IsUserSignedIn;

#pragma warning disable CS8602 // Possible null dereference.

				if (isUserSignedIn)
				{
					var loadCardsResult = CallResult.Successful;
					// Cards are fetched only when the store has none, so committing null fuel
					// cards elsewhere forces a reload on the next call.
					if (MelteZoStore.State?.CardState?.Cards == null)
					{
						loadCardsResult = await ProviderExtensions.LoadFuelCards(new List<DisplayFuelCard>(), MelteZoStore, FuelCardProvider);
					}

					if (loadCardsResult == CallResult.Successful)
					{
						// A missing card list makes the lifted comparison false, so the header
						// shows no card switcher.
						hasMoreThanOneCard = MelteZoStore.State?.CardState?.Cards?.Count > 1;

						if (MelteZoStore.State is {ProfileState: not null, CardState: not null})
						{
							await CustomerExtension.SyncFavoriteCard((Customer)MelteZoStore.State.ProfileState.CurrentUtilizer, MelteZoStore.State.CardState.Cards, MelteZoStore, UtilizerProvider);

							var currentFuelCardIdFromState = ((Customer)MelteZoStore.State.ProfileState.CurrentUtilizer).CurrentCardId;

							if (MelteZoStore.State.CardState.Cards != null)
							{
								// The favourite card is the one whose Id matches the profile's
								// CurrentCardId; no match leaves it null.
								favoriteFuelCard = MelteZoStore.State.CardState.Cards.FirstOrDefault(c => c.Id == currentFuelCardIdFromState);
							}

							var loadFavoriteFuelCardBalanceResult = CallResult.Successful;
							if (MelteZoStore.State.CardState.FavoriteCardBalance == null)
							{
								// The balance is fetched only when the store has none cached;
								// HandleCardChanged clears it to force this reload.
								loadFavoriteFuelCardBalanceResult = await ProviderExtensions.LoadFavoriteFuelCardBalance(favoriteCardBalance, MelteZoStore, FuelCardProvider, catalog);
							}

							if (loadFavoriteFuelCardBalanceResult == CallResult.Successful)
							{
								favoriteCardBalance = MelteZoStore.State.CardState.FavoriteCardBalance;
							}
						}
					}
				}

#pragma warning restore CS8602

				ServiceStationsPage?.InitializeHeader(isUserSignedIn, favoriteFuelCard, favoriteCardBalance, hasMoreThanOneCard);
			}
			catch (Exception)
			{
				// Any exception, including a failed cast of the profile to Customer, still
				// produces a header from the values collected so far.
				ServiceStationsPage?.InitializeHeader(isUserSignedIn, favoriteFuelCard, favoriteCardBalance, hasMoreThanOneCard);
			}
		}

		/// <summary>
		/// Requests a GPS fix within GpsTimeoutS seconds; on a fix it stores it as the profile's
		/// last known location when a profile exists and returns it for all three location roles.
		/// </summary>
		async Task<UtilizerLocations> GetActualUtilizerLocations()
		{

			var appConfiguration = await AppConfigurationProvider.GetAppConfiguration ();

			var location = await Geolocation.GetLocationAsync (new GeolocationRequest (GeolocationAccuracy.Default, TimeSpan.FromSeconds (appConfiguration.GpsTimeoutS)));

			// A null fix falls back to the OS last-known location, then the stored profile
			// location, then the configured fallback centre.
			if (location == null)
				return await GetTransientUtilizerLocations ();

			var updatedUtilizer = this.MelteZoStore.State?.ProfileState?.CurrentUtilizer?.WithLastKnownLocation(location);

			if (updatedUtilizer == null)
			{
				return new UtilizerLocations(true, location, location, location);
			}

			this.UtilizerProvider.SetUtilizer (updatedUtilizer);
			this.MelteZoStore.Commit ("SetCurrentUtilizer", updatedUtilizer);

			return new UtilizerLocations(true, location, location, location);
		}

		/// <summary>
		/// Builds locations from the configured fallback centre; the second location argument is
		/// null when forceNullAddressSearch is true, and BootstrapMap passes false.
		/// </summary>
		async Task<UtilizerLocations> GetBootstrapUtilizerLocation (bool forceNullAddressSearch)
		{
			var appConfiguration = await AppConfigurationProvider.GetAppConfiguration ();

			var location = new Location(appConfiguration.FallbackMapCenterLatitude, appConfiguration.FallbackMapCenterLongitude);

			return new UtilizerLocations(false, location, forceNullAddressSearch ? null : location, location);
		}

		/// <summary>
		/// Fallback chain: the OS last-known location, then the location saved on the profile in an
		/// earlier session, then the configured fallback centre.
		/// </summary>
		async Task<UtilizerLocations> GetTransientUtilizerLocations ()
		{

			var transientLocation = await Geolocation.GetLastKnownLocationAsync ();

			if (transientLocation != null) {
				return new UtilizerLocations (false, transientLocation, transientLocation, transientLocation);
			}

			// Fetch previous session distinctive locations whenever OS cannot provide a last known location.

			transientLocation = this.MelteZoStore.State?.ProfileState?.CurrentUtilizer?.LastKnownLocation;

			if (transientLocation == null)
				return await this.GetBootstrapUtilizerLocation (false);

			return new UtilizerLocations (false, transientLocation, transientLocation, transientLocation);
		}

		/// <summary>
		/// Prompts only when permission is not granted, a profile exists and the profile does not
		/// record a denial; the disclosure popup comes first when it has not been seen.
		/// </summary>
		async Task CheckGeolocationStatus()
		{

			GeolocationStatus geolocationStatus = await GeolocationAgent.GetGeolocationStatus ();

			if (geolocationStatus.LocationWhenInUsePermissionStatus != ServicePermissionStatus.Granted)
			{
				var currentUtilizer = this.MelteZoStore.State?.ProfileState?.CurrentUtilizer;

				if (currentUtilizer != null && !currentUtilizer.DidDenyLocation)
				{
					if (!currentUtilizer.DidSeeDisclosure)
					{
						await Messenger.PresentLocationDisclosurePopup ();
						geolocationStatus = await AskLocationPermissions (geolocationStatus);
					}
					else
					{
						// User has denied access after having deliberately ignored the disclosure popup.

						geolocationStatus = await AskLocationPermissions (geolocationStatus);
					}
				}
			}

			// Stored even when no prompt was made, so BootstrapMap sees the unchanged status.
			this.GeolocationStatus = geolocationStatus;
		}

		/// <summary>
		/// Returns the incoming status untouched without a profile or after a permanent denial, so
		/// the system prompt is not shown again.
		/// </summary>
		async Task<GeolocationStatus> AskLocationPermissions (GeolocationStatus geolocationStatus)
		{

			var currentUtilizer = this.MelteZoStore.State?.ProfileState?.CurrentUtilizer;

			if (currentUtilizer == null)
				return geolocationStatus;

			var didUserDenyPermissionPermanently = await this.GeolocationAgent.GetDidUserDenyPermissionPermanently ();

			if (didUserDenyPermissionPermanently)
				return geolocationStatus;

			geolocationStatus = await this.GeolocationAgent.RequestWhenInUsePermission ();

			// The profile records whether this request ended without a grant, with the second flag
			// set to true; CheckGeolocationStatus reads DidDenyLocation to stop asking.
			currentUtilizer = currentUtilizer.WithLocationSettings (geolocationStatus.LocationWhenInUsePermissionStatus != ServicePermissionStatus.Granted, true);

			this.UtilizerProvider.SetUtilizer (currentUtilizer);
			this.MelteZoStore.Commit ("SetCurrentUtilizer", currentUtilizer);

			return geolocationStatus;
		}

		/// <summary>
		/// Committing null fuel cards after a successful add makes the next header build or card
		/// dropdown reload the card list.
		/// </summary>
		async Task PerformAddNewCard () 
		{
			AddNewCardResult item = await this.Router.PushComponent<AddNewCardComponent, AddNewCardResult> (null);

			if (item != null && item.WasCardAdded)
			{
				this.MelteZoStore.Commit ("SetFuelCards", null);
			}

		}

		/// <summary>
		/// Moves the camera for address and user-location updates and remembers that move for
		/// MustShowSearchInThisArea; any other trigger throws.
		/// </summary>
		async Task EnqueueMapUpdate (MapUpdateContext ctx)
		{

			if (this.ServiceStationsPage == null)
				return;		

			switch (ctx.Trigger)	
			{

				case MapUpdateTrigger.Bootstrap:
					await this.ServiceStationsPage.Initialize();
					break;
				case MapUpdateTrigger.AddressSearch:
				case MapUpdateTrigger.UserLocation:
					this.ServiceStationsPage.Update(ctx.VisibleRegion);
					this.CurrentMapUpdateContext = ctx;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Only after a single-station result: searches again around that station with the current
		/// filters and the same panel state; a station without a location causes no search.
		/// </summary>
		async Task ChanceToSearchAroundSingleServiceStation () 
		{

			if (this.LastSearchContext != null)
			{
				if (this.LastSearchContext.Value.Trigger == SearchTrigger.SingleServiceStationResult)
				{ 
					var lastSearchContext = this.LastSearchContext.Value;
					var originatingServiceStation = lastSearchContext.OriginatingServiceStation;
					var searchCenter = originatingServiceStation.GetLocation ();
					var searchFilterConfiguration = GetCurrentFilterConfiguration();
					var configuration =  await AppConfigurationProvider.GetAppConfiguration();

					if (searchCenter != null)
					{
						var ctx = new SearchContext (DateTimeOffset.Now, null, SearchTrigger.ServiceStationResult, searchCenter, searchFilterConfiguration, originatingServiceStation, numberOfRequestedResults: configuration.MaxNumberOfServiceStationsInHomePage, nearbyPagePanelVisualState: lastSearchContext.NearbyPagePanelVisualState);
						this.SearchServiceStations (ctx, false);
					}
				}
			}				
		}

		/// <summary>
		/// A raised exception or a failed itinerary shows the failure popup; cancelling in the
		/// directions step ends silently.
		/// </summary>
		async Task PresentDirections (ItineraryInfo itineraryInfo)
		{

			var directionComponentOutput = await this.Router.PushComponent<DirectionComponent, ItineraryInput> (itineraryInfo);

			if (directionComponentOutput.WasExceptionRaised)
			{
				await Messenger.PresentRouteCalculationFailedPopup ();
				return;
			}

			if (directionComponentOutput.DidUserCancel)
			{
				return;
			}

			var isItineraryCalculatedAndPresented = await this.Router.PushComponent<ItineraryComponent, bool> (directionComponentOutput.Itinerary);

			if (!isItineraryCalculatedAndPresented)
			{
				await this.Messenger.PresentRouteCalculationFailedPopup ();
			}
		}

		async Task InternalDismissServiceStation (bool fromSearchContext)
		{
			// By default when dismissing the service station panel from either search bar back icon
			// or due to it being present when entering search mode, we need to update the main map.

			if (!fromSearchContext) 
			{ 
				// Awaited before the dismissal so the re-search around the previously picked
				// station is started before the panel closes.
				await this.ChanceToSearchAroundSingleServiceStation ();			
			}

			this.ServiceStationsPage?.DismissServiceStation (!fromSearchContext);

		}

		/// <summary>
		/// The search is started without awaiting.
		/// </summary>
		void HandleSearchBarBackIconTapped()
		{
			this.ChanceToSearchAroundSingleServiceStation();
		}

		Task HandleSearchStateChanged(bool didEnterSearch, bool wasDismissed)
		{

			// Stays true after a search is entered or left without dismissal, and becomes false
			// only when the search is dismissed.
			this.IsInSearchContext = !wasDismissed;

			if (didEnterSearch)
			{
				// Push Service Triggers

				var dailyUsers = new MelteZo.Push.Service.TriggerAggregator(this.StateProvider).GetUpdatedIsDailyUsers(DateTime.Now);
				// Each entry into search recomputes the daily-user state from StateProvider and
				// forwards it to the trigger handler.
				this.TriggerHandler.HandleTrigger(new MelteZo.Push.Model.DailyUsers(dailyUsers.IsDailyUser, dailyUsers.Timestamp));

				// When entering search, remove search in area floating button, hide loader, hide panels.
				// No results will be shown during search, but when canceling it results will be resumed.

				this.ServiceStationsPage?.ShowNearbySearchBackdrop();
				this.ServiceStationsPage?.SetSearchInThisAreaVisibility(false);
				this.ServiceStationsPage?.SetLoaderVisibility(false);
				this.ServiceStationsPage?.HideAllPanels();

				if (this.CurrentSelectedServiceStationId != null)
				{
					// The search bar is passed as owner; HandleServiceStationDeselected treats
					// that owner as a search context and so skips the re-search.
					this.ServiceStationsPage?.DeselectPin (this.CurrentSelectedServiceStationId, NearbyPageControls.SearchBar);
				}
	
			}
			else
			{
				this.ServiceStationsPage?.HideNearbySearchBackdrop();
				this.ServiceStationsPage?.RestorePanelsVisibility();
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The id is recorded before the lookup; an id the embedded provider does not know leaves
		/// the panel closed.
		/// </summary>
		async Task HandleServiceStationSelected(string serviceStationId)
		{
		
			this.CurrentSelectedServiceStationId = serviceStationId;
			var boundServiceStation = await this.EmbeddedServiceStationProvider.GetServiceStation(serviceStationId);

			if (boundServiceStation != null)
			{
				// Raises the detail-requested event with the analytics provider before the panel
				// is shown.
				boundServiceStation.RaiseServiceStationDetailRequested (this.AnalyticsProvider);

				var configuration = await this.AppConfigurationProvider.GetAppConfiguration();
				var obsoletePriceSpan = TimeSpan.FromDays(configuration.ObsoletePricePastDays);

				if (this.ServiceStationsPage != null)
					await this.ServiceStationsPage.PresentServiceStationDetailPanel (boundServiceStation, obsoletePriceSpan);
			}
		}

		/// <summary>
		/// Clears the selection, then dismisses the panel; a re-search runs only when the
		/// deselection did not come from the search bar.
		/// </summary>
		async Task HandleServiceStationDeselected(string serviceStationId, NearbyPageControls deselectActionOwner)
		{
			this.CurrentSelectedServiceStationId = null;
			await this.InternalDismissServiceStation (deselectActionOwner == NearbyPageControls.SearchBar);
		}

		async Task HandleShowDirections(string serviceStationId)
		{

			var serviceStation = await this.EmbeddedServiceStationProvider.GetServiceStation (serviceStationId);

			// Stations without both coordinates are ignored and the pin stays selected.
			if (serviceStation != null && serviceStation.Latitude.HasValue && serviceStation.Longitude.HasValue) 
			{

				var location = new Location (serviceStation.Latitude.Value, serviceStation.Longitude.Value);

				var mapOptions =  new MapLaunchOptions () 
				{
					Name = serviceStation.Name
				};

				if (this.CurrentSelectedServiceStationId != null)
				{
					this.ServiceStationsPage?.DeselectPin (this.CurrentSelectedServiceStationId, NearbyPageControls.Directions);
				}

				// Opens the platform map application at the station, labelled with its name.
				await Microsoft.Maui.ApplicationModel.Map.OpenAsync (location, mapOptions);
			}
		}

		void HandleDeselectServiceStation () 
		{

			if (this.CurrentSelectedServiceStationId != null)
			{
				this.ServiceStationsPage?.DeselectPin (this.CurrentSelectedServiceStationId, NearbyPageControls.ServiceStationPanel);
			}
		}

		/// <summary>
		/// Decides whether the search-in-area button is shown: no search yet, a single-station
		/// result, or a pending programmatic camera move hide it; otherwise it shows when the new
		/// centre lies farther from the last search's centre than the search radius value in km.
		/// </summary>
		async Task<bool> MustShowSearchInThisArea(MapSpan mapVisibleRegion) 
		{

			if (this.LastSearchContext == null)
				return false;

			// When last search is service station result, do not trigger logic for 'search in this area'.
			if (this.LastSearchContext.Value.Trigger == SearchTrigger.SingleServiceStationResult)
				return false;

			var toleratedVisibleRegionPosition = this.CurrentMapUpdateContext?.VisibleRegion.Center.ToLocation();

			if (toleratedVisibleRegionPosition != null)
			{

				// Allow certain movement from last anchor location when panning camera back to user or address location.

				var mapMovementDistance = toleratedVisibleRegionPosition.CalculateDistance
				(
					mapVisibleRegion.Center.ToLocation(), 
					DistanceUnits.Kilometers
				);

				// Example: if the camera settles 0.05 km from the target, 0.05 < 0.2 clears the
				// context, so later pans are judged by distance from the last search.
				const double centroideMovementAllowanceKm = CompatibleVisibleRegionToleranceM * 0.001;

				if (mapMovementDistance < centroideMovementAllowanceKm)
				{
					// Panning towards incoming initiating search zone is unblocked, but immediately created the search zones is locked.
					this.CurrentMapUpdateContext = null;
				}

				return false;
			}

			var distanceFromPreviousSearch = this.LastSearchContext.Value.Center.CalculateDistance
			(
				mapVisibleRegion.Center.Latitude,
				mapVisibleRegion.Center.Longitude,
				DistanceUnits.Kilometers
			);

			var searchId = this.LastSearchContext.Value.SearchFilterConfiguration?.SearchRadiusId;

			if (searchId == null)
				return false;

			var searchRadius = await this.SearchRadiusesProvider.GetSearchRadius (searchId);

			// Example: with a radius value of 5, moving the centre 6 km from the last search shows
			// the button and moving 3 km keeps it hidden.
			return distanceFromPreviousSearch > searchRadius.Value;
		}

		async void HandleMapVisibleRegionChanged (MapSpan visibleRegion)
		{

			var mustShowSearchInThisArea = await this.MustShowSearchInThisArea (visibleRegion);
			this.ServiceStationsPage?.SetSearchInThisAreaVisibility (mustShowSearchInThisArea);

		}

		/// <summary>
		/// Loads cards if the store has none, then shows the selector; a chosen card and a request
		/// to add a new card are both handled when reported together.
		/// </summary>
		async Task HandleHeaderCardDropdownTapped()
		{

			if (this.MelteZoStore.State?.CardState?.Cards == null) 
			{
				await ProviderExtensions.LoadFuelCards(new List<DisplayFuelCard>(), this.MelteZoStore, this.FuelCardProvider);
			}

			var presentationResult = await this.Messenger.PresentCardSelector();

			if (presentationResult is SelectorResult selectorResult)
			{

				// INTERACTIVE TASKS

				if (selectorResult.SelectedItem?.Id != null)
				{
					// Started without awaiting, so the selector flow does not wait for the
					// favourite card sync and header refresh.
					this.HandleCardChanged(selectorResult.SelectedItem.Id);
				}

				// PRIMARY TASKS

				if (selectorResult.WasAdditionalActionRequested)
				{
#pragma warning disable 4014
					this.PerformAddNewCard();
#pragma warning restore 4014
				}
			}
		}

		/// <summary>
		/// The header is rebuilt only after a successful sign-in.
		/// </summary>
		async Task HandleHeaderLoginButtonClicked()
		{

			// Present login view.

			bool didSignIn = await this.AccessControl.ForcePerformSignin ();

			if (didSignIn) 
			{
#pragma warning disable 4014
				this.BootstrapHeader();
#pragma warning restore 4014
			}
		}

		/// <summary>
		/// Syncs the favourite card only when a profile state exists, then clears the cached
		/// balance so BootstrapHeader fetches the new card's balance.
		/// </summary>
		async Task HandleCardChanged (string selectedCardId) 
		{
			
			if (this.MelteZoStore.State?.ProfileState != null)
				await ((Customer)this.MelteZoStore.State.ProfileState.CurrentUtilizer).SyncFavoriteCard (selectedCardId, this.MelteZoStore);

#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
			this.MelteZoStore.Commit ("SetFavoriteFuelCardBalance", null);
#pragma warning restore CS8625

#pragma warning disable 4014
			this.BootstrapHeader ();
#pragma warning restore 4014
		}

		/// <summary>
		/// Any exception while loading configuration or building the region is swallowed and the
		/// map is left where it was.
		/// </summary>
		async Task HandleCenterMapInUserLocation()
		{
			try 
			{

				var configuration = await AppConfigurationProvider.GetAppConfiguration();

				// Re-centres on MapAnchorLocation with DefaultMapRadiusM metres; the UserLocation
				// trigger again hides search-in-area until the camera settles.
				if (this.UtilizerLocations.MapAnchorLocation != null)
				{
					var mapAnchorVisibleRegion = MapSpan.FromCenterAndRadius(new Position(this.UtilizerLocations.MapAnchorLocation.Latitude, this.UtilizerLocations.MapAnchorLocation.Longitude), Distance.FromMeters(configuration.DefaultMapRadiusM));
					await this.EnqueueMapUpdate(new MapUpdateContext(mapAnchorVisibleRegion, MapUpdateTrigger.UserLocation));
				}
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Place search is biased around AddressSearchAnchorLocation; a null anchor passes null
		/// coordinates.
		/// </summary>
		async Task<IEnumerable<Place>> HandleGetPlaces (string query)
		{
			return await this.PlacesProvider.GetPlaces (query, this.UtilizerLocations.AddressSearchAnchorLocation?.Latitude, this.UtilizerLocations.AddressSearchAnchorLocation?.Longitude);
		}

		/// <summary>
		/// Searches stations around StationSearchAnchorLocation within the given radius, in the
		/// current mode.
		/// </summary>
		async Task<IList<DisplayServiceStation>> HandleGetServiceStations(string query, int radius)
		{
			return await this.EmbeddedServiceStationProvider.GetServiceStations(query, this.UtilizerLocations.StationSearchAnchorLocation.Latitude, this.UtilizerLocations.StationSearchAnchorLocation.Longitude, radius, this.UtilizerLocations.StationSearchAnchorLocation, this.IsShowingEv);
		}

		/// <summary>
		/// Resolves the place's coordinates, moves the map there, pins it and searches around it
		/// with the current filters; places without details or a position are ignored.
		/// </summary>
		async Task HandleShowFoundPlace (GeotaggedEntity foundPlace)
		{

			if (foundPlace is DisplayPlace displayPlace)
			{

				var detailedPlace = await this.PlacesProvider.GetDetailedPlace(displayPlace.Id);

				if (detailedPlace != null)
				{
					// The detailed coordinates are written into the displayed place so that its
					// location and position below use them.
					displayPlace.Latitude = detailedPlace.Value.Latitude;
					displayPlace.Longitude = detailedPlace.Value.Longitude;

					var catalog = await CatalogProvider.GetLocalCatalog ();

					var lastSearchFilterConfiguration = GetCurrentFilterConfiguration();

					var searchLocation = displayPlace.GetLocation ();
					var searchPosition = displayPlace.GetPosition ();

					if (searchPosition != null) 
					{

						var configuration = await this.AppConfigurationProvider.GetAppConfiguration();

						var updatedMapRegion = MapSpan.FromCenterAndRadius(searchPosition.Value, Distance.FromMeters(configuration.DefaultMapRadiusM));
						await this.EnqueueMapUpdate(new MapUpdateContext(updatedMapRegion, MapUpdateTrigger.AddressSearch));

						this.ServiceStationsPage?.SetPlacePin(displayPlace);

						// Buffered before the Cheap to Near switch below, so the buffer keeps
						// Cheap and ApplyServiceStationSearchResult then does not reselect an
						// ordering tab.
						this.UpdateLatestSearchConfiguration();

						if (this.IsShowingEv)
						{
							// In EV mode a cheapest ordering becomes nearest; this changes the
							// shared configuration object that LastSearchContext holds.
							if (lastSearchFilterConfiguration != null && lastSearchFilterConfiguration.SearchType == SearchType.Cheap)
							{
								lastSearchFilterConfiguration.SearchType = SearchType.Near;
							}
						
							await MainThread.InvokeOnMainThreadAsync(() =>
							{
								this.ServiceStationsPage?.UpdateIsShowingEv(IsShowingEv, lastSearchFilterConfiguration, catalog);
							});
						
							// Waits 250 ms after the page update before starting the search.
							await Task.Delay(250);
						}

						if (searchLocation != null)
						{
							var ctx = new SearchContext (DateTimeOffset.Now, null, SearchTrigger.PlaceResult, searchLocation, lastSearchFilterConfiguration, originatingPlace: displayPlace, numberOfRequestedResults: configuration.MaxNumberOfServiceStationsInHomePage);
							this.SearchServiceStations (ctx, false);
						}
					}
				}
			}

		}

		/// <summary>
		/// Shows one station chosen in search without a remote call, by recording a context already
		/// marked Successful and replacing the station list with just that station.
		/// </summary>
		Task HandleShowFoundServiceStation (GeotaggedEntity foundServiceStation)
		{

			lock (ActiveSearchContexts)
			{

				// Anything other than a station leaves state and page unchanged.
				if (foundServiceStation is not DisplayServiceStation displayServiceStation)
				{
					return Task.CompletedTask;
				}

				var searchFilterConfiguration = GetCurrentFilterConfiguration();
				var nearbyPagePanelVisualState = GetArbitratedPanelVisualState();

				var searchLocation = displayServiceStation.GetLocation();
				if (searchLocation != null)
				{
					var ctx = new SearchContext(DateTimeOffset.Now, DateTimeOffset.Now, SearchTrigger.SingleServiceStationResult, searchLocation, searchFilterConfiguration, originatingServiceStation: displayServiceStation, numberOfRequestedResults: 1, callResult: CallResult.Successful, results: null, nearbyPagePanelVisualState: nearbyPagePanelVisualState);

					// Registered only while other searches are in flight; its later start time
					// then makes EnqueueServiceStationsSearchResult discard those results instead
					// of overwriting this station.
					if (ActiveSearchContexts.Count != 0)
					{
						ActiveSearchContexts.Add(ctx);
					}

					// Set directly rather than through ApplyServiceStationSearchResult, so loader,
					// retry state and panel state are not touched here.
					this.LastSearchContext = ctx;
				}

				this.IsInSearchContext = false;

				this.CurrentFoundServiceStations = new List<DisplayServiceStation>()
				{
					displayServiceStation
				};
				this.ClientSideFilteredServiceStations = CurrentFoundServiceStations;

				this.EmbeddedServiceStationProvider.SetServiceStations(this.CurrentFoundServiceStations);

				this.ServiceStationsPage?.Update(this.CurrentFoundServiceStations);

				// Started without awaiting; it does nothing outside EV mode.
				UpdateChargingPrices();

				this.ServiceStationsPage?.SelectPin(displayServiceStation.Id);

			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Skips the update outside EV mode or while an update is already running, returning false
		/// in that case.
		/// </summary>
		Task<bool> UpdateChargingPrices ()
		{
			if (IsShowingEv && !this.ChargingPriceUpdater.IsUpdating)
			{
				return ChargingPriceUpdater.UpdateChargingPrices (CurrentFoundServiceStations, null);
			}

			return Task.FromResult(false);
		}

		/// <summary>
		/// While searches are in flight the page panel has already been collapsed by
		/// SearchServiceStations, so the state is taken from the last queued context to keep what
		/// the user had before the first pending search.
		/// </summary>
		NearbyPagePanelVisualState GetArbitratedPanelVisualState () 
		{

			NearbyPagePanelVisualState nearbyPagePanelVisualState;

			if (this.ActiveSearchContexts.Count != 0)
			{
				nearbyPagePanelVisualState = this.ActiveSearchContexts.Last().NearbyPagePanelVisualState ?? NearbyPagePanelVisualState.Collapsed;
			}
			else
			{
				// With no searches in flight the page's current state is used, and Default when
				// there is no page.
				nearbyPagePanelVisualState = this.ServiceStationsPage?.CurrentNearbyPagePanelVisualState ?? NearbyPagePanelVisualState.Default;
			}

			return nearbyPagePanelVisualState;
		}

		/// <summary>
		/// Opens directions with no preset destination, in the current mode.
		/// </summary>
		async Task HandleEnterItineraryContext()
		{
			await PresentDirections (new ItineraryInfo(this.IsShowingEv, null));
		}

		async Task HandleOpenDirections(GeotaggedEntity foundPlace)
		{
			if (foundPlace is DisplayPlace displayPlace)
			{
				var place = await PlacesProvider.GetDetailedPlace(displayPlace.Id);

				if (place != null)
				{
					var catalog = await this.CatalogProvider.GetLocalCatalog();
					var itineraryDestinationPlace = place.Value.ToDisplayItineraryPlace (catalog);

					if (itineraryDestinationPlace != null)
					{
						// The itinerary label is the place's address and municipality separated by
						// a comma.
						itineraryDestinationPlace.ItineraryDenomination = displayPlace.Address + ", " + displayPlace.Municipality;

						await PresentDirections(new ItineraryInfo(this.IsShowingEv, itineraryDestinationPlace));
					}
				}
			}
		}

		/// <summary>
		/// Searches around the centre of the map's visible region with the current filters; in EV
		/// mode it reads lastSearchFilterConfiguration.SearchType, so a current configuration must
		/// exist.
		/// </summary>
		async void HandleSearchInThisArea ()
		{

			var catalog = await this.CatalogProvider.GetLocalCatalog ();

			var configuration = await this.AppConfigurationProvider.GetAppConfiguration();

			var searchCenter = this.ServiceStationsPage.Map.VisibleRegion.Center;
			var searchLocation = new Location (searchCenter.Latitude, searchCenter.Longitude);

			var lastSearchFilterConfiguration = GetCurrentFilterConfiguration();

			// Buffered before the Cheap to Near switch, as in HandleShowFoundPlace.
			this.UpdateLatestSearchConfiguration();

			// When last search was cheapest, we switch the ordering tab to nearest on search in this area.

			if (IsShowingEv)
			{
				if (lastSearchFilterConfiguration.SearchType == SearchType.Cheap)
				{
					lastSearchFilterConfiguration.SearchType = SearchType.Near;
				}
						
				await MainThread.InvokeOnMainThreadAsync(() =>
				{
					this.ServiceStationsPage.UpdateIsShowingEv(IsShowingEv, lastSearchFilterConfiguration, catalog);
				});

				await Task.Delay(250);
			}

			// A new SearchInThisArea context; its later start time supersedes any search still in
			// flight.
			var ctx = new SearchContext (DateTimeOffset.Now, null, SearchTrigger.SearchInThisArea, searchLocation, lastSearchFilterConfiguration, numberOfRequestedResults: configuration.MaxNumberOfServiceStationsInHomePage);
			this.SearchServiceStations (ctx, false);	
		}

		/// <summary>
		/// Tracks the filter event, and only with a previous search builds a Filter context at that
		/// search's centre, keeping its originating station or place, then persists the preferences
		/// and searches.
		/// </summary>
		async Task PerformNewSearchAfterFilterChanged(SearchFilterConfiguration filterConfiguration, bool shouldOnlyApplyClientSideFilter, bool isOrderingRequest)
		{
			var filterAppliedAnalyticsEvent = new ServiceStationsFiltersApplied ();
			this.AnalyticsProvider.TrackEvent(filterAppliedAnalyticsEvent);

			var configuration = await this.AppConfigurationProvider.GetAppConfiguration();

			// Without a previous search nothing is searched or persisted; only the analytics event
			// is sent.
			if (this.LastSearchContext != null) {
				var ctx = new SearchContext (DateTimeOffset.Now, null, SearchTrigger.Filter, this.LastSearchContext.Value.Center, filterConfiguration, this.LastSearchContext.Value.OriginatingServiceStation, this.LastSearchContext.Value.OriginatingPlace, numberOfRequestedResults: configuration.MaxNumberOfServiceStationsInHomePage);
				await this.PersistFilterRelatedPreferences(filterConfiguration);
				this.SearchServiceStations (ctx, shouldOnlyApplyClientSideFilter, isOrderingRequest);
			}			
		}

		Task HandleFilterChanged (SearchFilterConfiguration filterConfiguration, bool isOrderingRequest)
		{

			var shouldOnlyApplyClientSideFilter = false;

			// On the fuel side, and for ordering changes, the shouldOnlyApplyClientSideFilter value (false
			// here) is passed as shouldOnlyApplyClientSideFilter, so a full search is always run.
			if (!this.IsShowingEv || isOrderingRequest)
			{
				// The trigger gets the first fuel type or "" and the brand ids or an empty array.
				TriggerHandler.HandleTrigger(new LastSearchFuel(DateTime.Now, filterConfiguration.FuelTypeIds?.FirstOrDefault() ?? "", filterConfiguration.FuelBrandIds ?? Array.Empty<string>()));
				// For filter changes that are not ordering requests, SearchServiceStations queries
				// the provider again; with isOrderingRequest set it only re-sorts and re-filters
				// the stations already loaded.
				return this.PerformNewSearchAfterFilterChanged(filterConfiguration, shouldOnlyApplyClientSideFilter, isOrderingRequest);
			}

			// The following logic pertains to EV filter changes.
			
			TriggerHandler.HandleTrigger(new LastSearchEv(DateTime.Now, filterConfiguration.ChargingTypeIds?.FirstOrDefault() ?? "", filterConfiguration.ConnectorTypeIds?.FirstOrDefault() ?? ""));

			// EV filters other than the radius only need client-side filtering of the stations
			// already loaded.
			shouldOnlyApplyClientSideFilter = true;

			if (!this.LastSearchContext.HasValue)
			{
				return this.PerformNewSearchAfterFilterChanged(filterConfiguration, shouldOnlyApplyClientSideFilter, isOrderingRequest);
			}
			else
			{
				var oldSearchRadiusId = this.LastSearchContext.Value.SearchFilterConfiguration?.SearchRadiusId;
				// Example: last radius id "r5" and new id "r10" force a remote search; the same id
				// keeps the change client-side.
				if (oldSearchRadiusId != null && filterConfiguration != null && filterConfiguration.SearchRadiusId != oldSearchRadiusId)
				{
					shouldOnlyApplyClientSideFilter = false;
				}

				// Radius changes make a new search mandatory, whereas other filters are covered locally.

				return this.PerformNewSearchAfterFilterChanged(filterConfiguration, shouldOnlyApplyClientSideFilter, isOrderingRequest);
			}
		}

		/// <summary>
		/// Saves the leaving mode's panel filters when they differ from that mode's initial
		/// configuration, flips IsShowingEv, restores the target mode's buffered filters, starts a
		/// new search and updates the page; leaving fuel mode also copies the Airship channel id to
		/// the clipboard and sends the SwitchToEv trigger.
		/// </summary>
		async Task HandleToggleMode ()
		{

			// Toggle fields and persist latest filter state.
			
			if (this.IsShowingEv)
			{
				// User is going back to srv.
				// Ensure we are preserving the latest brand chosen by the user.

				var emptyEvFilterConfiguration = await this.EmbeddedServiceStationProvider.GetInitialSearchFilterConfiguration(true);

				// Our header panels may be null when toggling mode before view is ready.

				if (this.ServiceStationsPage != null)
				{
					var currentEvConfiguration = this.ServiceStationsPage.GetFiltersConfigurationFromPanels();

					// A configuration equal to the initial one is not buffered, so returning to EV
					// starts from the initial filters.
					if (currentEvConfiguration != null && !currentEvConfiguration.IsSemanticallyEquals(emptyEvFilterConfiguration))
					{
						this._latestEvSearchConfiguration = currentEvConfiguration;
					}
					else
					{
						// Field configuration is not of interest.
						this._latestEvSearchConfiguration = null;
					}
				}

			}
			else
			{
				// User is going to ev. 

				await Clipboard.Default.SetTextAsync (Airship.Instance.ChannelId);

				// Push Service Triggers

				this.TriggerHandler.HandleTrigger (new MelteZo.Push.Model.SwitchToEv (DateTime.Now));

				// Our header panels may be null when toggling mode before view is ready.

				var emptyFuelFilterConfiguration = await this.EmbeddedServiceStationProvider.GetInitialSearchFilterConfiguration(false);
				// With no page there is no panel configuration, so the fuel buffer is cleared.
				var currentSrvConfiguration = this.ServiceStationsPage?.GetFiltersConfigurationFromPanels();

				if (currentSrvConfiguration != null && !currentSrvConfiguration.IsSemanticallyEquals(emptyFuelFilterConfiguration))
				{
					this._latestSrvSearchConfiguration = currentSrvConfiguration;
				}
				else
				{
					// Field configuration is not of interest.
					this._latestSrvSearchConfiguration = null;
				}
			}

			// Toggle show state and update inner fields.

			var catalog = await this.CatalogProvider.GetLocalCatalog();
			// Flipped before the search so SearchServiceStations queries the provider for the new
			// mode.
			this.IsShowingEv = !this.IsShowingEv;
			var emptyFilterConfiguration = await this.EmbeddedServiceStationProvider.GetInitialSearchFilterConfiguration(this.IsShowingEv);
			var filterConfiguration = emptyFilterConfiguration;

			// Restore last known filter configuration for the target search channel.

			if (!this.IsShowingEv)
			{
				// The fuel buffer replaces the initial configuration as a whole.
				if (this._latestSrvSearchConfiguration != null)
				{
					filterConfiguration = this._latestSrvSearchConfiguration;
				}
			}
			else
			{
				// EV filters are copied into the fresh initial object rather than reusing the
				// buffer, and the ordering is reset to nearest.
				if (this._latestEvSearchConfiguration != null && filterConfiguration != null)
				{
					filterConfiguration.FuelTypeIds = this._latestEvSearchConfiguration.FuelTypeIds;
					filterConfiguration.FuelBrandIds = this._latestEvSearchConfiguration.FuelBrandIds;
					filterConfiguration.ChargingTypeIds = this._latestEvSearchConfiguration.ChargingTypeIds;
					filterConfiguration.ConnectorTypeIds = this._latestEvSearchConfiguration.ConnectorTypeIds;
					filterConfiguration.SearchRadiusId = this._latestEvSearchConfiguration.SearchRadiusId;
					filterConfiguration.FuelTypeOrderId = this._latestEvSearchConfiguration.FuelTypeOrderId;
					filterConfiguration.IsEvSearch = this._latestEvSearchConfiguration.IsEvSearch;
					filterConfiguration.SearchType = SearchType.Near;
				}
			}

			// Started without awaiting, so the search runs while the page switches modes.
			this.PerformNewSearchAfterFilterChanged(filterConfiguration, false, false);
			
			await MainThread.InvokeOnMainThreadAsync(() =>
			{
				ServiceStationsPage?.UpdateIsShowingEv(this.IsShowingEv, filterConfiguration, catalog);
			});

			// Waits 250 ms after the mode update, as the other mode-switching handlers do.
			await Task.Delay(250);
		}

		/// <summary>
		/// Returns true when the popup was requested, not when it was dismissed; a missing message
		/// or a false "shouldShowDisclaimer" preference (default true) skips it.
		/// </summary>
		async Task<bool> HandleDisclaimer ()
		{
			var wasShown = false;

			var configuration = await this.AppConfigurationProvider.GetAppConfiguration();
			var disclaimerMessage = configuration.DisclaimerMessage;

			var shouldShowDisclaimer = Preferences.Get("shouldShowDisclaimer", true);

			if (disclaimerMessage == null || !shouldShowDisclaimer)
				return wasShown;

			wasShown = true;

#pragma warning disable CS4014
			// Queued on the main thread without awaiting, so the popup's result is not used here.
			MainThread.InvokeOnMainThreadAsync (async () => 
			{
				return await this.Messenger.PresentDisclaimerPopup ();
			});
#pragma warning restore CS4014

			return wasShown;
		}

	}
}
