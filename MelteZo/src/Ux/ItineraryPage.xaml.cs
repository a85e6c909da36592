/*
 * Shows a route itinerary on a map, together with a carousel of service stations, a header, a
 * filter panel, a station detail panel and a loading animation. Configure creates the map once and
 * wires the callbacks, and Initialize must follow it to frame the route, draw it and fade the map
 * in. The Update overloads then switch between the loading state and the result state. Marker
 * taps, carousel taps and filter changes are handled here first and then passed to the caller's
 * callbacks. CurrentSearchFilterConfiguration is shared state: applying filters changes it in
 * place, and reopening the filter panel reads it back.
 */
using Autofac;
using CommunityToolkit.Maui.Converters;
using DebounceThrottle;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Model.Extension;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using Maui.GoogleMaps;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using NGettext;

namespace MelteZo.Ux;

public partial class ItineraryPage : PushablePage, LocalizableElement
{
    private AppConfigurationProvider _appConfigurationProvider;

    private ItineraryMap _map;

    private Action<string> _actOnCarouselItemTapped;

    private Action<DisplayServiceStation> _actOnPinTapped;

    /// <summary>
    /// The caller's filter callback, which receives the lists in this order: fuel types, brands,
    /// charging types, connectors, then range ids.
    /// </summary>
    private Func<List<string>, List<string>, List<string>, List<string>, List<string>, Task> _actOnFiltersApply;

    private SearchFilterConfiguration _currentSearchFilterConfiguration;

    /// <summary>
    /// Null until Initialize estimates it from the route bounds; after that, each camera-idle event
    /// overwrites it with the map's real zoom.
    /// </summary>
    private double? _mapZoomLevel;

    private TimeSpan _notAvailableElapsedTime;

    /// <summary> Gets or Sets AppConfigurationProvider </summary>
    private AppConfigurationProvider AppConfigurationProvider
    {
        get => _appConfigurationProvider;
        set
        {
            if (Equals(_appConfigurationProvider, value))
                return;
            _appConfigurationProvider = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets Map </summary>
    private ItineraryMap Map
    {
        get => _map;
        set
        {
            if (Equals(_map, value))
                return;
            _map = value;
            // MapRegion is derived from Map, so its change is raised here as well.
            this.OnPropertyChanged(nameof(MapRegion));
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets ActOnCarouselItemTapped </summary>
    private Action<string> ActOnCarouselItemTapped
    {
        get => _actOnCarouselItemTapped;
        set
        {
            if (Equals(_actOnCarouselItemTapped, value))
                return;
            _actOnCarouselItemTapped = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets ActOnPinTapped </summary>
    private Action<DisplayServiceStation> ActOnPinTapped
    {
        get => _actOnPinTapped;
        set
        {
            if (Equals(_actOnPinTapped, value))
                return;
            _actOnPinTapped = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets ActOnFiltersApply </summary>
    private Func<List<string>, List<string>, List<string>, List<string>, List<string>, Task> ActOnFiltersApply
    {
        get => _actOnFiltersApply;
        set
        {
            if (Equals(_actOnFiltersApply, value))
                return;
            _actOnFiltersApply = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets CurrentSearchFilterConfiguration </summary>
    private SearchFilterConfiguration CurrentSearchFilterConfiguration
    {
        get => _currentSearchFilterConfiguration;
        set
        {
            if (Equals(_currentSearchFilterConfiguration, value))
                return;
            _currentSearchFilterConfiguration = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets MapZoomLevel </summary>
    public double? MapZoomLevel
    {
        get => _mapZoomLevel;
        private set
        {
            // Uses the lifted == on double?, so going between null and a number counts as a
            // change.
            if (_mapZoomLevel == value)
                return;
            _mapZoomLevel = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary> Gets or Sets NotAvailableElapsedTime </summary>
    private TimeSpan NotAvailableElapsedTime
    {
        get => _notAvailableElapsedTime;
        set
        {
            if (Equals(_notAvailableElapsedTime, value))
                return;
            _notAvailableElapsedTime = value;
            this.OnPropertyChanged();
        }
    }

    public double MapWidth => this.Width;

    public double MapHeight => this.Height;

    /// <summary>
    /// Null until Configure has created the map.
    /// </summary>
    public MapRegion MapRegion => Map?.Region;

    public ItineraryPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must run before Initialize, which relies on the Map created here. On a repeat call the
    /// existing map is kept, so CameraIdled is subscribed only once.
    /// </summary>
    public async Task Configure(SafeAreaInsetsInfo safeAreaInsetsInfo, AppConfigurationProvider appConfigurationProvider,
        CatalogProvider catalogProvider, Action actOnCloseTapped, Action<string> actOnCarouselItemTapped,
        Func<List<string>, List<string>, List<string>, List<string>, List<string>, Task> actOnFiltersApply,
        Action actOnCancel, Func<string, Task> actOnNavigatingToServiceStationAddress,
        Action<int, int> actOnServiceStationCarouselScrolled, Action<DisplayServiceStation> actOnPinTapped)
    {
        ActOnCarouselItemTapped = actOnCarouselItemTapped;
        ActOnPinTapped = actOnPinTapped;

        if (Map == null)
        {
            Map = new ItineraryMap();
            Map.CameraIdled += HandleMapCameraIdled;
        }

        AppConfigurationProvider = appConfigurationProvider;

        ServiceStations.Configure(HandleServiceStationCarouselItemTapped, actOnServiceStationCarouselScrolled);

        // Routes marker selection through HandleServiceStationMapMarkerSelected, which keeps the
        // carousel and the detail panel in step with the map.
        await Map.Configure(AppConfigurationProvider, HandleServiceStationMapMarkerSelected);

        if (NearbyPageServiceStation != null)
        {
            await NearbyPageServiceStation.Configure(catalogProvider, appConfigurationProvider,
                actOnNavigatingToServiceStationAddress, HandleDismissServiceStationDetailPanel);
        }

        header?.Configure(actOnCloseTapped, PresentFilterPanel);

        ActOnFiltersApply = actOnFiltersApply;
        // The panel gets the internal handler, so the shared configuration and the badge are
        // updated before the caller's ActOnFiltersApply runs.
        MapFiltersPanel.Configure(DismissFilterPanel, InternalHandleFiltersApply, safeAreaInsetsInfo,
            ExternalCalcBadgeNumber, true, false, true, false, false);

        Animation.Configure(actOnCancel);
    }

    public void Initialize(DirectionsRoute route, DisplayItinerary itinerary, BaseUrl baseUrl, 
        IEnumerable<DisplayFuelType> fuelTypes, IEnumerable<DisplayFuelBrand> fuelBrands, IEnumerable<DisplayChargingType> chargingTypes,
        IEnumerable<DisplayConnectorType> connectorTypes, IEnumerable<SearchRadius> searchRadii,
        SearchFilterConfiguration currentSearchFilterConfiguration, TimeSpan notAvailableElapsedTime)
    {
        NotAvailableElapsedTime = notAvailableElapsedTime;
        // Converts the route's bounding box into map positions for the first camera update.
        var southWest = new Position(route.Bounds.SouthWest.Latitude, route.Bounds.SouthWest.Longitude);
        var northEast = new Position(route.Bounds.NorthEast.Latitude, route.Bounds.NorthEast.Longitude);

        var bounds = new Bounds(southWest, northEast);

        if (Map != null)
        {
            // The zoom is first estimated from the bounds and the page size, and
            // HandleMapCameraIdled replaces it once the camera settles.
            Map.InitialCameraUpdate = CameraUpdateFactory.NewBounds(bounds, 20);
            MapZoomLevel = route.Bounds.GetZoomLevel(MapWidth, MapHeight);
            // Kept hidden here; PresentMap fades it in after a delay.
            Map.IsVisible = false;
            AbsoluteLayout.SetLayoutFlags(Map, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(Map, new Rect(0, 0, 1, 1));

            // Inserting at index 0 puts the map first among the container's children, so the other
            // overlays are laid over it.
            container.Children.Insert(0, Map);


            // The route polyline is drawn only on Android.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Map.DrawPolyline(route.OverviewPolyline.Locations);
            }            

            Map.DrawItineraryPoints(itinerary.Places);
        }

        PresentMap();

        header.Initialize();

        ServiceStations.Initialize();

        CurrentSearchFilterConfiguration = currentSearchFilterConfiguration;

        MapFiltersPanel.Initialize(fuelTypes, fuelBrands, chargingTypes, connectorTypes, searchRadii, currentSearchFilterConfiguration);

        Animation.IsVisible = false;
        Animation.Initialize();
    }

    public void Update(bool isAnimating)
    {
        if (isAnimating)
        {
            PresentAnimation();
            // While animating, the pins are removed and the carousel is cleared by passing null.
            Map?.KillServiceStationPins();
            ServiceStations.Update(null);

            HideHeader();

            return;
        }

        HideAnimation();
    }

    public void Update(DisplayDirectionsItinerary displayDirectionsItinerary,
        IEnumerable<DisplayServiceStation> filteredServiceStation)
    {
        // Materialised once so the header, the map and the carousel all get the same list; a null
        // sequence makes ToList throw.
        var serviceStations = filteredServiceStation.ToList();
        // Existing circles are erased first, so each update shows at most the one range circle
        // drawn below.
        Map?.EraseCircles();

        header.Update(displayDirectionsItinerary, serviceStations);
        header.Update(MapFiltersPanel.BadgeNumber);
        PresentHeader();

        Map?.SetServiceStations(serviceStations);

        // A circle is drawn only when the range, the maximum distance and the nearest location are
        // all present; its radius is the maximum distance in kilometres.
        if (displayDirectionsItinerary?.Range != null)
        {
            if (displayDirectionsItinerary.ServiceStationMaxDistanceKm != null)
            {
                if (displayDirectionsItinerary.RangeNearestLocation != null)
                {
                    Map?.DrawCircle(displayDirectionsItinerary.RangeNearestLocation.Value, displayDirectionsItinerary.ServiceStationMaxDistanceKm.Value);
                }
            }
        }

        ServiceStations.Update(serviceStations);
    }

    public void Update(Bounds bounds, double padding = 20)
    {
        // Frames the given bounds on the map; this does nothing before Configure has created the
        // map.
        var update = CameraUpdateFactory.NewBounds(bounds, 20);
        Map?.MoveCamera(update);
    }

    public async Task PresentFilterPanel()
    {
        // Opacity is set to 0 before the container is shown so that it fades in. The fade is not
        // awaited, so it runs alongside the panel's own Present.
        MapFiltersPanelContainer.Opacity = 0;
        MapFiltersPanelContainer.IsVisible = true;
        MapFiltersPanelContainer.FadeTo(1, 150);

        // Loads the last applied configuration so the panel shows the current selections.
        MapFiltersPanel.Update(CurrentSearchFilterConfiguration);

        await MapFiltersPanel.Present();
    }

    public async Task DismissFilterPanel()
    {
        // The fade is awaited so the container is hidden only after it has become transparent.
        await MapFiltersPanelContainer.FadeTo(0, 150);

        MapFiltersPanelContainer.IsVisible = false;
    }

    public void SelectPinFromServiceStation(DisplayServiceStation serviceStation)
    {
        // A null station clears the map selection instead of selecting a pin.
        if (serviceStation == null)
        {
            Map?.DeselectPin();
            return;
        }

        Map?.SelectPinFromServiceStation(serviceStation.Id);
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        NearbyPageServiceStation?.ApplyLocalization(catalog);
        header?.ApplyLocalization(catalog);
        MapFiltersPanel?.ApplyItineraryLocalization(catalog);
        Animation.ApplyLocalization(catalog);
    }

    public override void OnPushed()
    {
    }

    public override void OnPopped()
    {
    }

    /// <summary>
    /// The badge count the filter panel shows is the number of brand filters.
    /// </summary>
    private int ExternalCalcBadgeNumber()
    {
        return MapFiltersPanel.BrandFiltersCount;
    }

    private void HandleMapCameraIdled(object sender, CameraIdledEventArgs e)
    {
        MapZoomLevel = e.Position.Zoom;
    }

    private void HandleServiceStationCarouselItemTapped(DisplayServiceStation serviceStation)
    {
        ActOnCarouselItemTapped?.Invoke(serviceStation.Id);
    }

    /// <summary>
    /// A marker tap tells the caller, scrolls the carousel to that station without animation, then
    /// opens the detail panel.
    /// </summary>
    private void HandleServiceStationMapMarkerSelected(DisplayServiceStation serviceStation)
    {
        ActOnPinTapped?.Invoke(serviceStation);

        ServiceStations.ScrollToServiceStation(serviceStation.Id, false);

        PresentServiceStationDetailPanel(serviceStation, NotAvailableElapsedTime);
    }

    /// <summary>
    /// Closing the detail panel also deselects the pin, so the map and the panel stay in agreement.
    /// </summary>
    private void HandleDismissServiceStationDetailPanel()
    {
        Map?.DeselectPin();
        DismissServiceStationDetailPanel();
    }

    private async Task InternalHandleFiltersApply(List<string> fuelTypeIds, List<string> fuelBrandIds,
        List<string> rangeIds, List<string> chargingTypeIds, List<string> connectorTypeIds)
    {
        // Changes the shared configuration in place so the next PresentFilterPanel shows these
        // choices. Only the first range id is kept, and an empty rangeIds list makes First throw.
        if (CurrentSearchFilterConfiguration != null)
        {
            CurrentSearchFilterConfiguration.FuelTypeIds = fuelTypeIds;
            CurrentSearchFilterConfiguration.FuelBrandIds = fuelBrandIds.ToArray();
            CurrentSearchFilterConfiguration.ChargingTypeIds = chargingTypeIds;
            CurrentSearchFilterConfiguration.ConnectorTypeIds = connectorTypeIds;
            CurrentSearchFilterConfiguration.SearchRadiusId = rangeIds.First();
        }

        DismissFilterPanel();

        // The badge is refreshed from the panel before the caller's callback is awaited.
        header.Update(MapFiltersPanel.BadgeNumber);

        if (ActOnFiltersApply != null)
            await ActOnFiltersApply(fuelTypeIds, fuelBrandIds, chargingTypeIds, connectorTypeIds, rangeIds);
    }

    private void PresentAnimation()
    {
        Backdrop.IsVisible = true;
        // The target offset is the screen height in device-independent units minus 480. For
        // example, 2400 px at density 3 gives 800, so the animation slides from 1000 up to 320
        // over 500 ms.
        var height = (int)Math.Round(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density, 0) - 480;

        Animation.TranslationY = 1000;
        Animation.IsVisible = true;
        Animation.TranslateTo(0, height, 500);
    }

    private void HideAnimation()
    {
        Backdrop.IsVisible = false;
        Animation.IsVisible = true;
        // Slides the animation back down to the offscreen offset of 1000.
        Animation.TranslateTo(0, 1000, 500);
    }

    /// <summary>
    /// Runs without being awaited by its caller. After the 1 s delay it checks Map again before
    /// fading it in over 500 ms.
    /// </summary>
    private async void PresentMap()
    {
        await Task.Delay(1000);

        if (Map == null)
            return;

        Map.Opacity = 0;
        Map.IsVisible = true;
        Map.FadeTo(1, 500);
    }

    public void PresentHeader()
    {
        header.Opacity = 0;
        header.IsVisible = true;
        header.FadeTo(1, 500);
    }

    public void HideHeader()
    {
        header.IsVisible = false;
    }

    public async void PresentServiceStationDetailPanel(DisplayServiceStation serviceStation,
        TimeSpan notAvailableElapsedTime)
    {
        // Returns without effect when either the station or the detail panel is missing.
        if (serviceStation == null)
            return;

        if (NearbyPageServiceStation == null)
            return;

        await NearbyPageServiceStation.Initialize(serviceStation, notAvailableElapsedTime,
            CurrentSearchFilterConfiguration?.IsEvSearch ?? false, default(FuelServiceType));

        await NearbyPageServiceStation.Show();

        // The map is centred on the station only when both coordinates are present, and only after
        // the panel is showing.
        if (serviceStation is not { Latitude: not null, Longitude: not null })
            return;

        var position = new Position(serviceStation.Latitude.Value, serviceStation.Longitude.Value);
        Map?.CenterMap(position, true);
    }

    public void DismissServiceStationDetailPanel()
    {
        NearbyPageServiceStation?.Hide();
    }
}
