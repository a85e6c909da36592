/*
 * Drives an itinerary screen: it shows a route, finds the service stations along it, filters them
 * by fuel or charging options, and hands the results to an ItineraryPage. The hosting navigation
 * calls Prepare, then Present, then Release. Present returns a task that completes when the user
 * leaves the itinerary (true), cancels a search (true) or hits an error (false). Station searches
 * run on background tasks and share Itinerary, ChosenRoute, DisplayDirectionsItinerary,
 * FilteredServiceStations and Canceler with the page's event handlers. Page updates are posted
 * back to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DebounceThrottle;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Ux;
using MelteZo.Xform;
using Maui.GoogleMaps;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

public class ItineraryComponent : PushableComponent<bool>, LocalizableElement
{
    #region Properties

    /// <summary>
    /// Created lazily by EnsureLayout and set back to null by DisposeLayout, so every use of it
    /// below is null-conditional.
    /// </summary>
    protected ItineraryPage ItineraryPage { get; set; }

    private SafeAreaInsetsInfo SafeAreaInsetsInfo { get; }

    private AppConfigurationProvider AppConfigurationProvider { get; }

    private CatalogProvider CatalogProvider { get; }

    private ItineraryDirectionsProvider ItineraryDirectionsProvider { get; }

    private PlacesProvider PlacesProvider { get; }

    private Navigator Navigator { get; }

    private SearchRadiusesProvider SearchRadiusesProvider { get; }

    private EmbeddedFuelTypeProvider EmbeddedFuelTypeProvider { get; }

    private EmbeddedFuelBrandProvider EmbeddedFuelBrandProvider { get; }

    private MelteZoStore Store { get; }

    private RouteServiceStationProvider RouteServiceStationProvider { get; }

    private BaseUrl BaseUrl { get; }

    private EmbeddedChargingTypeProvider EmbeddedChargingTypeProvider { get; }

    private EmbeddedConnectorTypeProvider EmbeddedConnectorTypeProvider { get; }

    /// <summary>
    /// Refreshes charging prices for EV stations, either for the visible carousel window or for a
    /// single tapped pin.
    /// </summary>
    private ChargingPriceUpdater ChargingPriceUpdater { get; set; }

    /// <summary>
    /// Makes sure ItineraryPage.Configure runs once per layout; DisposeLayout resets it so a later
    /// Prepare configures a fresh page.
    /// </summary>
    private bool WasLayoutConfigured { get; set; }

    /// <summary>
    /// Backs the task returned by Present; it is completed only through TrySetResult, so whichever
    /// outcome arrives first wins and later ones are ignored.
    /// </summary>
    private TaskCompletionSource<bool> CompletionSource { get; set; }

    /// <summary>
    /// Keeps the last directions result so a filter change that keeps the same radius can refilter
    /// locally without a new request.
    /// </summary>
    private DisplayDirectionsItinerary DisplayDirectionsItinerary { get; set; }

    /// <summary>
    /// The filtered and distance-sorted stations shown in the carousel; tap, scroll and directions
    /// handlers look stations up here by id or index.
    /// </summary>
    private List<DisplayServiceStation> FilteredServiceStations { get; set; }

    /// <summary>
    /// The first route of the itinerary's directions, or null when the itinerary has no directions;
    /// searches are skipped while it is null.
    /// </summary>
    private DirectionsRoute ChosenRoute { get; set; }

    /// <summary>
    /// Replaced by HandleFiltersApply with a copy that carries the new filters, so later searches
    /// and filters read the current choices.
    /// </summary>
    private Itinerary Itinerary { get; set; }

    /// <summary>
    /// The token source of the search in progress, or null when none is running; HandleCancel
    /// cancels through it.
    /// </summary>
    private CancellationTokenSource Canceler { get; set; }

    #endregion

    #region Constructors

    public ItineraryComponent(MelteZoStore store,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        AppConfigurationProvider appConfigurationProvider,
        CatalogProvider catalogProvider,
        SearchRadiusesProvider searchRadiusesProvider,
        EmbeddedFuelTypeProvider embeddedFuelTypeProvider,
        EmbeddedFuelBrandProvider embeddedFuelBrandProvider,
        ItineraryDirectionsProvider itineraryDirectionsProvider,
        PlacesProvider placesProvider,
        Navigator navigator,
        RouteServiceStationProvider routeServiceStationProvider,
        BaseUrl baseUrl,
        EmbeddedServiceStationProvider embeddedServiceStationProvider,
        EmbeddedChargingTypeProvider embeddedChargingTypeProvider,
        EmbeddedConnectorTypeProvider embeddedConnectorTypeProvider,
        ChargingPriceUpdater chargingPriceUpdater)
    {
        Store = store;
        SafeAreaInsetsInfo = safeAreaInsetsInfo;
        AppConfigurationProvider = appConfigurationProvider;
        CatalogProvider = catalogProvider;
        ItineraryDirectionsProvider = itineraryDirectionsProvider;
        PlacesProvider = placesProvider;
        Navigator = navigator;
        SearchRadiusesProvider = searchRadiusesProvider;
        EmbeddedFuelTypeProvider = embeddedFuelTypeProvider;
        EmbeddedFuelBrandProvider = embeddedFuelBrandProvider;
        RouteServiceStationProvider = routeServiceStationProvider;
        BaseUrl = baseUrl;
        EmbeddedChargingTypeProvider = embeddedChargingTypeProvider;
        EmbeddedConnectorTypeProvider = embeddedConnectorTypeProvider;
        ChargingPriceUpdater = chargingPriceUpdater;
    }

    #endregion

    #region Component interface

    /// <summary>
    /// Null until EnsureLayout has run and again after Release.
    /// </summary>
    public VisualElement OwnLayout => ItineraryPage;

    public async Task Prepare()
    {
        // Builds and configures the page on first use, so OnPushed always reaches a configured
        // page.
        await EnsureConfiguredLayout();

        ItineraryPage?.OnPushed();
    }

    public Task<bool> Present(object state)
    {
        // A fresh source per presentation, so an earlier presentation's result cannot complete
        // this one.
        CompletionSource = new TaskCompletionSource<bool>();

        // Not awaited: loading and searching go on in the background while the caller waits on the
        // returned task, which the handlers complete.
        PresentInternal(state);

        return CompletionSource.Task;
    }

    public async Task Release()
    {
        // Configures the page first if Prepare never ran, so OnPopped still reaches a configured
        // page before the layout is dropped.
        await EnsureConfiguredLayout();

        ItineraryPage?.OnPopped();

        DisposeLayout();
    }

    #endregion

    #region LocalizableElement interface

    public void ApplyLocalization(ICatalog catalog)
    {
        // Only creates the page; wiring the handlers is left to Prepare or Release.
        EnsureLayout();

        ItineraryPage?.ApplyLocalization(catalog);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Virtual so a derived component can supply a different page; the ??= keeps any page already
    /// set.
    /// </summary>
    protected virtual void EnsureLayout()
    {
        ItineraryPage ??= new ItineraryPage();
    }

    #endregion

    #region Private methods

    private async Task EnsureConfiguredLayout()
    {
        if (WasLayoutConfigured == false)
        {
            // Set before the await, so a second call made while Configure is still running does
            // not configure the page again.
            WasLayoutConfigured = true;

            EnsureLayout();

            if (ItineraryPage != null)
            {
                // Registers every handler below; these are the only entry points through which the
                // page drives this component.
                await ItineraryPage.Configure(SafeAreaInsetsInfo, AppConfigurationProvider, CatalogProvider, HandleExitItineraryContext,
                    HandleCarouselItemTapped, HandleFiltersApply, HandleCancel, HandleShowDirections, HandleServiceStationCarouselScrolled, HandlePinTapped);
            }
        }
    }

    private void DisposeLayout()
    {
        ItineraryPage = null;

        WasLayoutConfigured = false;
    }

    private async Task PresentInternal(object state)
    {
        try
        {
            // Any other state returns at once and leaves the Present task pending.
            if (state is not Itinerary itinerary)
            {
                return;
            }

            Itinerary = itinerary;
            var catalog = await CatalogProvider.GetLocalCatalog();
            // First() throws when Directions exists but has no routes; the catch below then
            // completes Present with false.
            ChosenRoute = Itinerary.Directions?.Routes.First();

            var displayItinerary = Itinerary.ToDisplayItinerary(catalog);

            var radiuses = await SearchRadiusesProvider.GetDirectionRadiuses("km");

            // The radii are requested in kilometres and copied into SearchRadius values for the
            // page's filter options.
            var searchRadiuses = radiuses.Select(d => new SearchRadius()
            {
                UnitOfMeasure = d.UnitOfMeasure,
                Value = d.Value
            });

            var fuelTypes = await EmbeddedFuelTypeProvider.GetFuelTypes();

            var fuelBrands = await EmbeddedFuelBrandProvider.GetFuelBrands();

            var chargingTypes = await EmbeddedChargingTypeProvider.GetChargingTypes();

            var connectorTypes = await EmbeddedConnectorTypeProvider.GetConnectorTypes();

            // Entries whose id is "*" are removed from all four option lists given to the page,
            // while the initial brand filter below is set to ["*"].
            fuelTypes = fuelTypes.Where(i => i.Id != "*").ToList();

            fuelBrands = fuelBrands.Where(i => i.Id != "*").ToList();

            chargingTypes = chargingTypes.Where(i => i.Id != "*").ToList();

            connectorTypes = connectorTypes.Where(i => i.Id != "*").ToList();

            var config = Store.State?.DirectionState?.DirectionConfiguration;

            // Falls back to "gasoline" when the store has no profile state or the chain yields
            // null.
            var fuelTypeOrderId = Store.State?.ProfileState?.CurrentUtilizer.FuelTypeOrderId ?? "gasoline";
            
            // Seeds the page's filter UI from the itinerary's own fuel type, charging type and
            // connector type, with the radius taken from the stored direction configuration.
            var filterConfiguration = new SearchFilterConfiguration()
            {
                SearchType = SearchType.Near,
                FuelTypeIds = [Itinerary.FuelTypeId],
                SearchRadiusId = config?.RadiusId,
                FuelBrandIds = ["*"],
                FuelTypeOrderId = fuelTypeOrderId,
                ChargingTypeIds = [Itinerary.ChargingTypeId],
                ConnectorTypeIds = [Itinerary.ConnectorTypeId],
                IsEvSearch = Itinerary.IsShowingEv
            };
            
            var appConfig = await AppConfigurationProvider.GetAppConfiguration();

            // ObsoletePricePastDays becomes a span, for example 7 becomes seven days, which the
            // page receives alongside the prices it shows.
            var obsoletePriceSpan = TimeSpan.FromDays(appConfig.ObsoletePricePastDays);
            
            if (ChosenRoute != null)
            {
                // Without a chosen route the page is not initialized, but the search below still
                // starts.
                ItineraryPage?.Initialize(ChosenRoute, displayItinerary, BaseUrl, fuelTypes, fuelBrands, chargingTypes, connectorTypes, searchRadiuses, filterConfiguration, obsoletePriceSpan);
            }

            //fetch service stations
            FindServiceStations();
        }
        catch
        {
            // Any failure while loading ends the presentation with false.
            CompletionSource?.TrySetResult(false);
        }
    }

    private void FindServiceStations()
    {
        // Update(true) before the search is matched by Update(false) once results are posted to
        // the main thread.
        ItineraryPage?.Update(true);

#pragma warning disable CS4014
        // Each search owns its own token source; the checks against Canceler in the catch and
        // finally blocks use it to tell whether this search is still the current one.
        var canceler = new CancellationTokenSource();

        Task.Run(async () =>
        {
            try
            {
                // Canceler is replaced on each search and cleared in finally. HandleCancel can
                // only stop a search while it is running, and a new search cancels any earlier
                // token source before replacing it.
                Canceler?.Cancel();

                Canceler = canceler;
        
                var cancellationToken = canceler.Token;
                
                if (ChosenRoute != null)
                {
                    // The route locations and the itinerary go to the directions provider, which
                    // returns the stations along the route; both calls get the same token.
                    var itineraryLocations = ItineraryDirectionsProvider.GetItineraryLocations(
                        ChosenRoute,
                        false,
                        cancellationToken);
        
                    DisplayDirectionsItinerary = await ItineraryDirectionsProvider.GetItineraryDirections(
                        Itinerary,
                        itineraryLocations,
                        ChosenRoute,
                        cancellationToken);
                }
            
                // EV itineraries match connector and charging type; fuel itineraries need a list
                // price for the chosen fuel and a matching brand.
                if (DisplayDirectionsItinerary?.ServiceStations != null)
                {
                    FilteredServiceStations =
                        Itinerary.IsShowingEv
                            ? FilterEvServiceStations(DisplayDirectionsItinerary.ServiceStations).ToList()
                            : (await FilterFuelServiceStations(DisplayDirectionsItinerary.ServiceStations, cancellationToken)).ToList();
                }
                
                //sort the stations by distance
                FilteredServiceStations?.Sort((s1, s2) => s2.Distance == null ? 1 : s1.Distance == null ? -1 : s1.Distance.Value.CompareTo(s2.Distance.Value));
            
                //update the prices of the first 5 service stations
                HandleServiceStationCarouselScrolled(0, 4);
                
                //present the service stations found
                if (!cancellationToken.IsCancellationRequested)
                {
                    // Page updates must run on the main thread because this code is on a
                    // thread-pool thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (FilteredServiceStations != null)
                        {
                            ItineraryPage?.Update(DisplayDirectionsItinerary, FilteredServiceStations);
                        }

                        ItineraryPage?.Update(false);
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Only the current search ends the presentation on cancellation; a search
                // cancelled because a newer one replaced it just stops.
                if (Canceler == canceler)
                {
                    CompletionSource?.TrySetResult(true);

                    RouteServiceStationProvider.Deactivate();
                }
            }
            catch (Exception)
            {
                // Any other failure ends the presentation with false.
                CompletionSource?.TrySetResult(false);
            }
            finally
            {
                // Clears the shared token source only if no newer search has replaced it.
                if (Canceler == canceler)
                {
                    Canceler = null;
                }
            }
        });
#pragma warning restore CS4014
    }

    /// <summary>
    /// Keeps a station only when its connector and charging type lists exist and contain the
    /// itinerary's ConnectorTypeId and ChargingTypeId; for example a station with connector ids [a,
    /// b] and charging ids [c] matches connector b and charging c.
    /// </summary>
    private IEnumerable<DisplayServiceStation> FilterEvServiceStations(ObservableCollection<DisplayServiceStation> serviceStations)
    {
        //applica filtri di connettore, tipo di ricarica
        return serviceStations.Where(x => x != null && x.ChargingTypes != null && x.ConnectorTypes != null && x.ConnectorTypes.Any(y => y.Id == Itinerary.ConnectorTypeId) && x.ChargingTypes.Any(z => z.Id == Itinerary.ChargingTypeId));
    }

    /// <summary>
    /// Keeps the stations that have a list price for the itinerary's fuel type and, when a brand
    /// filter is set, a matching brand; the kept stations' carousel fields are written on the
    /// shared station objects.
    /// </summary>
    private async Task<IEnumerable<DisplayServiceStation>> FilterFuelServiceStations(
        IEnumerable<DisplayServiceStation> displayServiceStations,
        CancellationToken cancellationToken)
    {
        var filteredServiceStations = new List<DisplayServiceStation>();

        var catalog = await CatalogProvider.GetLocalCatalog();

        // Localized, upper-cased fuel label for the carousel; an unknown fuel type id gives null,
        // which becomes an empty label below.
        var formattedFuelType = Itinerary.FuelTypeId switch
        {
            "diesel" => catalog.GetString("Diesel").ToUpper(),
            "gasoline" => catalog.GetString("Benzina").ToUpper(),
            "gpl" => catalog.GetString("GPL").ToUpper(),
            "methane" => catalog.GetString("Metano").ToUpper(),
            _ => null
        };

        // Brand ids are upper-cased so that brand matching ignores case.
        var formattedFuelBrands = Itinerary.FuelBrandIds?.Select(i => i.ToUpper()).ToList();

        foreach (var displayServiceStation in displayServiceStations)
        {
            // Checked once per station, so a cancelled search stops partway through the list with
            // OperationCanceledException.
            cancellationToken.ThrowIfCancellationRequested();

            //find hard prices for that fuel type, these attributes come directly from api
            string price = null;

            // Only the price whose Has flag is set counts; a fuel type not handled in the switch
            // leaves price null, so no station is kept.
            switch (Itinerary.FuelTypeId)
            {
                case "diesel":
                {
                    if (displayServiceStation.HasListDieselPrice)
                    {
                        price = displayServiceStation.ListDieselPrice;
                    }

                    break;
                }

                case "gasoline":
                {
                    if (displayServiceStation.HasListGasolinePrice)
                    {
                        price = displayServiceStation.ListGasolinePrice;
                    }

                    break;
                }

                case "gpl":
                {
                    if (displayServiceStation.HasListGplPrice)
                    {
                        price = displayServiceStation.ListGplPrice;
                    }

                    break;
                }

                case "methane":
                {
                    if (displayServiceStation.HasListMethanePrice)
                    {
                        price = displayServiceStation.ListMethanePrice;
                    }

                    break;
                }
            }

            //if we have found some prices
            if (string.IsNullOrEmpty(price) == false)
            {
                //if user had filtered by brand, we keep only that ones
                if ((formattedFuelBrands == null || formattedFuelBrands.Any() == false || formattedFuelBrands.Contains(displayServiceStation.Brand.ToUpper())))
                {
                    //set details to be shown in carousel
                    displayServiceStation.ItineraryCarouselFuelType = formattedFuelType ?? string.Empty;
                    // For example, with fuel type "diesel" and brands ["abc"], a station with
                    // brand "Abc" and a diesel list price of "1.799" is kept with the label DIESEL
                    // and price 1.799.
                    displayServiceStation.ItineraryCarouselListPrice = price;
                    displayServiceStation.ItineraryCarouselPriceUnit = "€/l";

                    //save to list
                    filteredServiceStations.Add(displayServiceStation);
                }
            }
        }

        return filteredServiceStations;
    }

    /// <summary>
    /// Linear scan of FilteredServiceStations for the station closest in kilometres to the
    /// reference, skipping the reference itself by id and any station without coordinates; returns
    /// null when there is no reference, no coordinates or no candidate.
    /// </summary>
    private DisplayServiceStation FindNearestServiceStation(DisplayServiceStation referenceServiceStation)
    {
        DisplayServiceStation nearestStation = null;

        var minDistance = double.MaxValue;

        if (referenceServiceStation == null ||
            referenceServiceStation.Latitude.HasValue == false ||
            referenceServiceStation.Longitude.HasValue == false)
        {
            return nearestStation;
        }

        var referenceLocation =
            new Location(referenceServiceStation.Latitude.Value, referenceServiceStation.Longitude.Value);

        if (FilteredServiceStations == null)
        {
            return nearestStation;
        }

        foreach (var serviceStation in FilteredServiceStations)
        {
            if (serviceStation.Id == referenceServiceStation.Id || serviceStation == null ||
                serviceStation.Latitude.HasValue == false ||
                serviceStation.Longitude.HasValue == false)
            {
                continue;
            }

            var currentLocation = new Location(
                serviceStation.Latitude.Value,
                serviceStation.Longitude.Value);

            var distance = currentLocation.CalculateDistance(
                referenceLocation,
                DistanceUnits.Kilometers);

            // Strict less-than keeps the first station found when two lie at the same distance.
            if (distance < minDistance)
            {
                minDistance = distance;
                nearestStation = serviceStation;
            }
        }

        return nearestStation;
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Refreshes charging prices for the stations at carousel indices first through last inclusive;
    /// fuel itineraries return at once.
    /// </summary>
    private void HandleServiceStationCarouselScrolled(int firstVisibleItemIndex, int lastVisibleItemIndex)
    {
        if (!Itinerary.IsShowingEv)
        {
            return;
        }
        
        // Each call runs its work through a new dispatcher with a 1000 ms interval.
        new ThrottleDispatcher(TimeSpan.FromMilliseconds(1000)).Throttle(() =>
        {
            var selectedStations = new List<DisplayServiceStation>();

            for (var i = firstVisibleItemIndex; i <= lastVisibleItemIndex; i++)
            {
                // Indices outside the list are skipped; for example with 3 stations, the call (0,
                // 4) refreshes indices 0 to 2.
                if (FilteredServiceStations != null && i >= 0 && i < FilteredServiceStations.Count)
                {
                    var selectedStation = FilteredServiceStations.ElementAt(i);
                
                    selectedStations.Add(selectedStation);
                }
            }

            ChargingPriceUpdater.UpdateChargingPrices(selectedStations, Itinerary.ChargingTypeId);
        });
    }

    /// <summary>
    /// async void because the page calls it as an event; the empty catch keeps any failure from
    /// escaping to the caller.
    /// </summary>
    private async void HandleCarouselItemTapped(string servicestationId)
    {
        try
        {
            var serviceStation = FilteredServiceStations?.FirstOrDefault(s => s.Id == servicestationId);
            
            if (serviceStation != null)
            {
                // Nothing happens on a tap until the map reports a zoom level.
                if (ItineraryPage?.MapZoomLevel != null)
                {
                    if (serviceStation.Latitude != null && serviceStation.Longitude != null)
                    {
                        var serviceStationLocation = new Location(serviceStation.Latitude.Value,
                            serviceStation.Longitude.Value);

                        var nearestServiceStation = FindNearestServiceStation(serviceStation);

                        if (nearestServiceStation != null)
                        {
                            if (nearestServiceStation.Latitude != null &&
                                nearestServiceStation.Longitude != null)
                            {
                                var nearestStationLocation = new Location(nearestServiceStation.Latitude.Value,
                                    nearestServiceStation.Longitude.Value);

                                var pointNearestStation =
                                    nearestStationLocation.ToPixel(ItineraryPage.MapZoomLevel.Value);

                                var pointCurrentStation =
                                    serviceStationLocation.ToPixel(ItineraryPage.MapZoomLevel.Value);

                                var deltaX = Math.Abs(pointNearestStation.X - pointCurrentStation.X);

                                var deltaY = Math.Abs(pointNearestStation.Y - pointCurrentStation.Y);

                                // Compares screen positions at the current zoom; the smaller axis
                                // gap is used, so deltaX 120 and deltaY 30 give 30, which is under
                                // 50 and zooms in.
                                var minimumDistance = Math.Min(deltaX, deltaY);

                                if (minimumDistance < 50)
                                {
                                    // The bearings 45 and 225 give the north-east and south-west
                                    // corners, in that order, for the Bounds built below.
                                    var centerShifted45NorthEast =
                                        serviceStationLocation.GetTarget(45, 0.5);

                                    var centerShifted225SouthWest =
                                        serviceStationLocation.GetTarget(225, 0.5);

                                    var positionShifted45NorthEast = new Position(centerShifted45NorthEast.Latitude, centerShifted45NorthEast.Longitude);

                                    var positionShifted225SouthWest = new Position(centerShifted225SouthWest.Latitude, centerShifted225SouthWest.Longitude);
                                    
                                    var bounds = new Bounds(positionShifted225SouthWest, positionShifted45NorthEast);

                                    // Moving the map to these bounds separates the tapped pin from
                                    // its nearest neighbour on screen.
                                    ItineraryPage?.Update(bounds);
                                }
                            }
                        }

                        //get config for obsolete days
                        var appConfig = await AppConfigurationProvider.GetAppConfiguration();

                        var obsoletePriceSpan = TimeSpan.FromDays(appConfig.ObsoletePricePastDays);

                        // Selects the matching pin, then opens the detail panel, which receives
                        // the obsolete-price span.
                        ItineraryPage?.SelectPinFromServiceStation(serviceStation);

                        ItineraryPage?.PresentServiceStationDetailPanel(serviceStation, obsoletePriceSpan);

                        //to be able to press the same pin again in the future
                        serviceStation = null;
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// A changed radius triggers a full new search; otherwise the cached directions result is
    /// refiltered in the background.
    /// </summary>
    private async Task HandleFiltersApply(
        List<string> fuelTypeIds,
        List<string> fuelBrandIds,
        List<string> chargingTypeIds,
        List<string> connectorTypeIds,
        List<string> rangeIds)
    {
        bool shouldApplyLocally = true;

        var newRadius = Itinerary.ServiceStationMaxDistanceKm;

        // Only the first range id is used; an empty or unknown id keeps the current radius.
        var rangeId = rangeIds.FirstOrDefault();

        if (string.IsNullOrEmpty(rangeId) == false)
        {
            //get radius value from id
            var radiuses = await SearchRadiusesProvider.GetDirectionRadiuses("km");

            var radius = radiuses.FirstOrDefault(r => r.Id == rangeId);

            if (radius != null)
            {
                //if radius has changed - search again
                if (Itinerary.ServiceStationMaxDistanceKm != radius.Value)
                {
                    newRadius = radius.Value;

                    shouldApplyLocally = false;
                }
            }
        }

        // First() throws on an empty list, so the page must send at least one fuel type, charging
        // type and connector type id.
        var fuelTypeId = fuelTypeIds.First();

        var chargingTypeId = chargingTypeIds.First();

        var connectorTypeId = connectorTypeIds.First();

        // Replacing Itinerary before filtering lets both filter methods read the new fuel, brand,
        // charging and connector choices.
        Itinerary = Itinerary.WithFilters(
            newRadius,
            fuelTypeId,
            chargingTypeId,
            connectorTypeId,
            fuelBrandIds);

        if (shouldApplyLocally)
        {
            ItineraryPage?.Update(true);

            //avoid blocking ui
#pragma warning disable CS4014
            Task.Run(async () =>
#pragma warning restore CS4014
            {
                try
                {
                    // Gives HandleCancel a token to cancel while the local refilter runs; the
                    // main-thread callback and the finally block clear it.
                    Canceler = new CancellationTokenSource();

                    if (Itinerary.IsShowingEv == false)
                    {
                        if (DisplayDirectionsItinerary != null)
                        {
                            // Refilters the full ServiceStations list from the last search, not
                            // the previous filtered result, so a filter loosened here brings back
                            // stations removed earlier.
                            FilteredServiceStations = (await FilterFuelServiceStations(
                                    DisplayDirectionsItinerary.ServiceStations,
                                    Canceler.Token))
                                .ToList();
                        }
                    }
                    else
                    {
                        if (DisplayDirectionsItinerary != null)
                        {
                            FilteredServiceStations =
                                FilterEvServiceStations(DisplayDirectionsItinerary.ServiceStations).ToList();
                        }
                    }

                    //sort the services by distance
                    FilteredServiceStations?.Sort((s1, s2) =>
                        s2.Distance == null ? 1 : s1.Distance == null ? -1 :
                        s1.Distance.Value.CompareTo(s2.Distance.Value));

                    //update the prices of the first 5 service stations
                    HandleServiceStationCarouselScrolled(0, 4);
                    
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (FilteredServiceStations != null)
                        {
                            ItineraryPage?.Update(DisplayDirectionsItinerary, FilteredServiceStations);
                        }

                        ItineraryPage?.Update(false);

                        Canceler = null;
                    });
                }
                catch (OperationCanceledException)
                {
                    // A cancelled refilter ends the presentation just as a cancelled search does.
                    CompletionSource?.TrySetResult(true);

                    RouteServiceStationProvider.Deactivate();
                }
                catch (Exception)
                {
                    CompletionSource?.TrySetResult(false);
                }
                finally
                {
                    Canceler = null;
                }
            });
        }
        else
        {
            FindServiceStations();
        }
    }

    private void HandleExitItineraryContext()
    {
        // Completes Present with true and deactivates the route station provider; the same pair
        // runs when the current search is cancelled.
        CompletionSource?.TrySetResult(true);

        RouteServiceStationProvider.Deactivate();
    }

    private void HandleCancel()
    {
        // Does nothing when no search or refilter is running.
        Canceler?.Cancel();
    }

    /// <summary>
    /// Opens the platform's maps app at the station, labelled with its name, then clears the pin
    /// selection and closes the detail panel; the panel is closed even when the station has no
    /// coordinates.
    /// </summary>
    private async Task HandleShowDirections(string serviceStationId)
    {
        var serviceStation = FilteredServiceStations?.FirstOrDefault(s => s.Id == serviceStationId);

        if (serviceStation != null)
        {
            if (serviceStation.Latitude != null && serviceStation.Longitude != null)
            {
                if (serviceStation.Latitude.HasValue && serviceStation.Longitude.HasValue)
                {
                    var location = new Location(serviceStation.Latitude.Value, serviceStation.Longitude.Value);

                    var options = new MapLaunchOptions()
                    {
                        Name = serviceStation.Name
                    };

                    await Microsoft.Maui.ApplicationModel.Map.OpenAsync(location, options);
                }
            }

            ItineraryPage?.SelectPinFromServiceStation(null);

            ItineraryPage?.DismissServiceStationDetailPanel();
        }
    }

    private void HandlePinTapped(DisplayServiceStation serviceStation)
    {
        // A tapped pin refreshes charging prices for that one station when the itinerary shows EV
        // stations; a fuel itinerary keeps its fuel prices.
        if (!Itinerary.IsShowingEv)
        {
            return;
        }

        // Refreshes only the tapped station, using the itinerary's current charging type id.
        ChargingPriceUpdater.UpdateChargingPrices([serviceStation], Itinerary.ChargingTypeId);
    }

    #endregion
}
