/*
 * Code-behind for a page that shows service stations on a map, with a draggable bottom list panel,
 * a station detail panel, a search bar, a filters sheet and several info bars. Callers must run
 * Configure first, because it stores the callbacks and wires the child controls. InitializePanels
 * and then Initialize follow; Initialize builds the map lazily from the configured bootstrap
 * region. Data then arrives through Update and ReplacePins. Filter state lives in
 * CurrentSearchFilterConfiguration, which ordering-tab changes, filter applies and the badge count
 * all share, and changes are reported through ActOnFilterChanged. Pan gestures move the list
 * panel's TranslationY between its expanded and collapsed limits, and three flags coordinate the
 * drag with map scrolling and the filters sheet.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using NGettext;

namespace MelteZo.Ux
{


	public partial class ServiceStationsPage : ContentPage, LocalizableElement, PopupContainer
	{
		/// <summary>
		/// Milliseconds passed to FadeTo for the info, no-localization and loading-error bars.
		/// </summary>
		private const uint NearbyInfoBarAnimationDuration = 350;
		/// <summary>
		/// Milliseconds used for the backdrop fades and for sliding the list panel off screen.
		/// </summary>
		private const uint NearbyServiceStationListAnimationDuration = 250;

		/// <summary>
		/// Lets InitializePanels initialize the list panel only once, while the filters panel is
		/// re-initialized on every call.
		/// </summary>
		bool _wasNearbyPanelInitialized;

		public ServiceStationsPage()
		{
			InitializeComponent();
		}

		bool _wasLayoutConfigured;
		/// <summary>
		/// Set to true at the end of Configure. The setter raises PropertyChanged only when the
		/// value actually changes.
		/// </summary>
		internal bool WasLayoutConfigured
		{
			get => _wasLayoutConfigured;
			private set
			{
				if (_wasLayoutConfigured == value)
				{
					return;
				}
				_wasLayoutConfigured = value;
				OnPropertyChanged(nameof(WasLayoutConfigured));
			}
		}

		SafeAreaInsetsInfo _safeAreaInsetsInfo;
		/// <summary>
		/// Supplies the bottom safe-area inset in HideNearbyPagePanel and is also handed to the
		/// filters panel.
		/// </summary>
		private SafeAreaInsetsInfo SafeAreaInsetsInfo
		{
			get => _safeAreaInsetsInfo;
			set
			{
				if (Equals(_safeAreaInsetsInfo, value))
				{
					return;
				}
				_safeAreaInsetsInfo = value;
				OnPropertyChanged(nameof(SafeAreaInsetsInfo));
			}
		}

		AppConfigurationProvider _appConfigurationProvider;
		private AppConfigurationProvider AppConfigurationProvider
		{
			get => _appConfigurationProvider;
			set
			{
				if (Equals(_appConfigurationProvider, value))
				{
					return;
				}
				_appConfigurationProvider = value;
				OnPropertyChanged(nameof(AppConfigurationProvider));
			}
		}

		NearbyPageMap _ownMap;
		/// <summary>
		/// Backing store for the lazily created map; it stays null until EnsureMap runs.
		/// </summary>
		private NearbyPageMap OwnMap
		{
			get => _ownMap;
			set
			{
				if (Equals(_ownMap, value))
				{
					return;
				}
				_ownMap = value;
				// The public Map property simply returns OwnMap, so bindings to Map must also be
				// notified when the map is replaced.
				OnPropertyChanged(nameof(Map));
				OnPropertyChanged(nameof(OwnMap));
			}
		}

		/// <summary>
		/// EnsureMap reads this and the deselection callback when it builds the map, so Configure
		/// must run before Initialize or the map receives null handlers.
		/// </summary>
		Func<string, Task> _actOnServiceStationSelected;
		private Func<string, Task> ActOnServiceStationSelected
		{
			get => _actOnServiceStationSelected;
			set
			{
				if (Equals(_actOnServiceStationSelected, value))
				{
					return;
				}
				_actOnServiceStationSelected = value;
				OnPropertyChanged(nameof(ActOnServiceStationSelected));
			}
		}

		Func<string, NearbyPageControls, Task> _actOnServiceStationDeselected;
		private Func<string, NearbyPageControls, Task> ActOnServiceStationDeselected
		{
			get => _actOnServiceStationDeselected;
			set
			{
				if (Equals(_actOnServiceStationDeselected, value))
				{
					return;
				}
				_actOnServiceStationDeselected = value;
				OnPropertyChanged(nameof(ActOnServiceStationDeselected));
			}
		}

		Func<Task> _actOnAppearing;
		private Func<Task> ActOnAppearing
		{
			get => _actOnAppearing;
			set
			{
				if (Equals(_actOnAppearing, value))
				{
					return;
				}
				_actOnAppearing = value;
				OnPropertyChanged(nameof(ActOnAppearing));
			}
		}

		/// <summary>
		/// HandleMapPanned invokes this without a null check, so it must be set before the map
		/// raises its first pan after bootstrap.
		/// </summary>
		Action<Maui.GoogleMaps.MapSpan> _actOnMapVisibleRegionChanged;
		private Action<Maui.GoogleMaps.MapSpan> ActOnMapVisibleRegionChanged
		{
			get => _actOnMapVisibleRegionChanged;
			set
			{
				if (Equals(_actOnMapVisibleRegionChanged, value))
				{
					return;
				}
				_actOnMapVisibleRegionChanged = value;
				OnPropertyChanged(nameof(ActOnMapVisibleRegionChanged));
			}
		}

		Action _actOnSearchInThisArea;
		private Action ActOnSearchInThisArea
		{
			get => _actOnSearchInThisArea;
			set
			{
				if (Equals(_actOnSearchInThisArea, value))
				{
					return;
				}
				_actOnSearchInThisArea = value;
				OnPropertyChanged(nameof(ActOnSearchInThisArea));
			}
		}

		Func<SearchFilterConfiguration, bool, Task> _actOnFilterChanged;
		private Func<SearchFilterConfiguration, bool, Task> ActOnFilterChanged
		{
			get => _actOnFilterChanged;
			set
			{
				if (Equals(_actOnFilterChanged, value))
				{
					return;
				}
				_actOnFilterChanged = value;
				OnPropertyChanged(nameof(ActOnFilterChanged));
			}
		}

		Func<bool, bool, Task> _actOnSearchStateChanged;
		private Func<bool, bool, Task> ActOnSearchStateChanged
		{
			get => _actOnSearchStateChanged;
			set
			{
				if (Equals(_actOnSearchStateChanged, value))
				{
					return;
				}
				_actOnSearchStateChanged = value;
				OnPropertyChanged(nameof(ActOnSearchStateChanged));
			}
		}

		/// <summary>
		/// True from map creation until the map's first pan callback, so that the region set
		/// programmatically at bootstrap is not reported as a user move.
		/// </summary>
		bool _isMapBootstrapping;
		private bool IsMapBootstrapping
		{
			get => _isMapBootstrapping;
			set
			{
				if (_isMapBootstrapping == value)
				{
					return;
				}
				_isMapBootstrapping = value;
				OnPropertyChanged(nameof(IsMapBootstrapping));
			}
		}

		/// <summary>
		/// True while a drag that started on a draggable region of the list panel is moving that
		/// panel.
		/// </summary>
		bool _isPanning;
		private bool IsPanning
		{
			get => _isPanning;
			set
			{
				if (_isPanning == value)
				{
					return;
				}
				_isPanning = value;
				OnPropertyChanged(nameof(IsPanning));
			}
		}

		/// <summary>
		/// Set when a gesture did not start a panel drag, so the rest of that gesture is ignored
		/// until HandlePanned resets it.
		/// </summary>
		bool _mustDiscardPanning;
		private bool MustDiscardPanning
		{
			get => _mustDiscardPanning;
			set
			{
				if (_mustDiscardPanning == value)
				{
					return;
				}
				_mustDiscardPanning = value;
				OnPropertyChanged(nameof(MustDiscardPanning));
			}
		}

		/// <summary>
		/// The panel's TranslationY captured when a drag starts; each later update adds the
		/// gesture's total Y distance to it.
		/// </summary>
		double _panelInitialTranslationY;
		private double PanelInitialTranslationY
		{
			get => _panelInitialTranslationY;
			set
			{
				if (_panelInitialTranslationY == value)
				{
					return;
				}
				_panelInitialTranslationY = value;
				OnPropertyChanged(nameof(PanelInitialTranslationY));
			}
		}

		/// <summary>
		/// True while the filters sheet is shown, which makes HandlePanning ignore every gesture.
		/// </summary>
		bool _mustPreventPanning;
		private bool MustPreventPanning
		{
			get => _mustPreventPanning;
			set
			{
				if (_mustPreventPanning == value)
				{
					return;
				}
				_mustPreventPanning = value;
				OnPropertyChanged(nameof(MustPreventPanning));
			}
		}

		/// <summary>
		/// Shared filter state. HandlePanelServiceStationsOrderingChanged and
		/// FillEmptyFuelFiltersWithWildcard change the instance in place, which raises no
		/// PropertyChanged; HandleRequestMapFiltersApply replaces it with a new instance.
		/// </summary>
		SearchFilterConfiguration _currentSearchFilterConfiguration;
		private SearchFilterConfiguration CurrentSearchFilterConfiguration
		{
			get => _currentSearchFilterConfiguration;
			set
			{
				if (Equals(_currentSearchFilterConfiguration, value))
				{
					return;
				}
				_currentSearchFilterConfiguration = value;
				OnPropertyChanged(nameof(CurrentSearchFilterConfiguration));
			}
		}

		/// <summary>
		/// Chooses whether the badge counts charging and connector filters or fuel and brand
		/// filters, and is passed on to the detail panel.
		/// </summary>
		bool _isShowingEv;
		private bool IsShowingEv
		{
			get => _isShowingEv;
			set
			{
				if (_isShowingEv == value)
				{
					return;
				}
				_isShowingEv = value;
				OnPropertyChanged(nameof(IsShowingEv));
			}
		}

		public Maui.GoogleMaps.Map Map => OwnMap;

		public NearbyPagePanelVisualState CurrentNearbyPagePanelVisualState => NearbyPagePanel.VisualState;

		/// <summary>
		/// The page's root layout, exposed as the container where popups are placed.
		/// </summary>
		public AbsoluteLayout Container => PageContent;


		void HandleSearchInThisAreaTapped(object sender, EventArgs e)
		{
			// Invoked without a null check, so Configure must have supplied the callback before
			// the button can be tapped.
			ActOnSearchInThisArea();
		}


		async void HandleOpenCollapsedNearbyPagePanel(object sender, EventArgs e)
		{
			// Tapping the collapsed call-to-action brings the list panel back to its Normal state,
			// with animation.
			await NearbyPagePanel.SetVisualState(NearbyPagePanelVisualState.Normal, true);
		}




		/// <summary>
		/// Pushes the catalog down to every child control and localizes the page's own texts. The
		/// two call-to-action labels are upper-cased after translation. Only MapFiltersPanel and
		/// NearbyPageSearch are null-guarded.
		/// </summary>
		public void ApplyLocalization(ICatalog catalog)
		{
			Header.ApplyLocalization(catalog);
			NearbyPagePanel.ApplyLocalization(catalog);
			NearbyPageServiceStation.ApplyLocalization(catalog);
			NearbyPagePanelCollapsedCta.Text = catalog.GetString("Mostra elenco").ToUpper();
			Title = catalog.GetString("Cerca stazioni");
			SearchInThisAreaText.Text = catalog.GetString("Cerca in quest'area").ToUpper();
			MapFiltersPanel?.ApplyLocalization(catalog);
			this.NearbyPageSearch?.ApplyLocalization(catalog);
			this.NearbyPageNoLocalization.ApplyLocalization(catalog);
			this.NearbyPageInfo.ApplyLocalization(catalog);
			this.NearbyPageLoadingError.ApplyLocalization(catalog);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The returned task is not awaited, so the header's login button is reset before any
			// asynchronous work in the callback has finished.
			ActOnAppearing?.Invoke();
			Header.ChangeLoginButtonState(false);
		}


		/// <summary>
		/// Stores the page-level callbacks and configures each child control with its own callbacks
		/// plus handlers from this page. The list and detail panels are awaited in turn. The
		/// filters panel receives this page's dismiss and apply handlers. WasLayoutConfigured
		/// becomes true only after every step above has completed without throwing.
		/// </summary>
		public async Task Configure(AppConfigurationProvider appConfigurationProvider, CatalogProvider catalogProvider, AnalyticsProvider analyticsProvider, SafeAreaInsetsInfo safeAreaInsetsInfo, ChargingPriceUpdater chargingPriceUpdater, Func<Task> actOnHeaderCardDropdownTapped, Func<Task> actOnHeaderLoginButtonClicked, Func<string, Task> actOnServiceStationSelected, Func<string, NearbyPageControls, Task> actOnServiceStationDeselected, Action<Maui.GoogleMaps.MapSpan> actOnMapVisibleRegionChanged, Func<Task> actOnAppearing, Func<Task> actOnActivateLocalization, Func<Task> actOnRetry, Func<string, Task> actOnNavigatingToServiceStationAddress, Action actOnCloseServiceStationDetail, Action actOnSearchInThisArea, Action actOnSearchBarBackIconTapped, Func<SearchFilterConfiguration, bool, Task> actOnFilterChanged, Func<bool, bool, Task> actOnSearchStateChanged, Func<string, Task<IEnumerable<Place>>> actOnGetPlaces, Func<string, int, Task<IList<DisplayServiceStation>>> actOnGetServiceStations, Func<GeotaggedEntity, Task> actOnAddressSearchResultTapped, Func<GeotaggedEntity, Task> actOnStationSearchResultTapped, Func<Task> actOnCenterMapInUserLocationTapped, Func<Task> actOnEnterItineraryContextFromPanel, Func<GeotaggedEntity, Task> actOnOpenDirectionsTapped, Func<Task> actOnToggleMode)
		{
			AppConfigurationProvider = appConfigurationProvider;
			SafeAreaInsetsInfo = safeAreaInsetsInfo;
			ActOnServiceStationSelected = actOnServiceStationSelected;
			ActOnServiceStationDeselected = actOnServiceStationDeselected;
			ActOnMapVisibleRegionChanged = actOnMapVisibleRegionChanged;
			ActOnAppearing = actOnAppearing;
			ActOnSearchInThisArea = actOnSearchInThisArea;
			ActOnFilterChanged = actOnFilterChanged;
			Header.Configure(actOnHeaderCardDropdownTapped, actOnHeaderLoginButtonClicked);
			await NearbyPagePanel.Configure(catalogProvider, chargingPriceUpdater, PresentTappedServiceStation, HandlePanelServiceStationsOrderingChanged, HandlePanelVisualStateChanging, HandlePanelVisualStateChanged, HandleRequestPresentMapFiltersPanel, actOnEnterItineraryContextFromPanel, actOnToggleMode);
			await NearbyPageServiceStation.Configure(catalogProvider, appConfigurationProvider, actOnNavigatingToServiceStationAddress, actOnCloseServiceStationDetail);
			// Must be assigned before the next line, which passes the property's current value
			// rather than the parameter.
			ActOnSearchStateChanged = actOnSearchStateChanged;
			NearbyPageSearch.Configure(catalogProvider, appConfigurationProvider, analyticsProvider, actOnCenterMapInUserLocationTapped, actOnAddressSearchResultTapped, actOnStationSearchResultTapped, ActOnSearchStateChanged, actOnSearchBarBackIconTapped, actOnGetPlaces, actOnGetServiceStations, actOnOpenDirectionsTapped);
			NearbyPageInfo.Configure(HideNearbyPageInfo);
			NearbyPageNoLocalization.Configure(HideNoLocalizationInfo, actOnActivateLocalization);
			NearbyPageLoadingError.Configure(actOnRetry);
			MapFiltersPanel.Configure(HandleRequestMapfiltersPanelDismiss, HandleRequestMapFiltersApply, SafeAreaInsetsInfo, null, false, false, true, false, false);
			WasLayoutConfigured = true;
		}

		public async Task Initialize()
		{
			// SyncBadgeNumber dereferences CurrentSearchFilterConfiguration and its lists, so
			// InitializePanels or UpdateIsShowingEv must have set it before this call.
			SyncBadgeNumber();
			await EnsureMap();
			if (OwnMap != null)
			{
				// EnsureMap creates the map hidden; it is shown only once its span, handlers and
				// layout are in place.
				OwnMap.IsVisible = true;
			}
		}

		public void InitializeHeader(bool isUserLogged)
		{
			Header.Initialize(isUserLogged);
		}

		public void InitializeHeader(bool isUserLogged, DisplayFuelCard card, DisplayFuelCardBalance cardBalance, bool hasMoreThanOneCard)
		{
			Header.Initialize(isUserLogged, card, cardBalance, hasMoreThanOneCard);
		}

		public void Update(bool isShowingUser)
		{
			// Both map updates do nothing until EnsureMap has created the map.
			OwnMap?.SetIsShowingUser(isShowingUser);
		}

		public void Update(Maui.GoogleMaps.MapSpan mapSpan)
		{
			OwnMap?.MoveToRegion(mapSpan, true);
		}

		/// <summary>
		/// The stations are materialized once, so the map and the list panel receive the same list.
		/// The work is marshalled to the main thread, and because the method is async void, callers
		/// cannot await its completion.
		/// </summary>
		public async void Update(IEnumerable<DisplayServiceStation> serviceStations)
		{
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				var serviceStationsList = serviceStations.ToList();
				OwnMap?.SetServiceStations(serviceStationsList);
				NearbyPagePanel.KillPlaceholders();
				await NearbyPagePanel.SetGeotaggedEntities(serviceStationsList);
			});
		}

		/// <summary>
		/// Replaces existing map pins one at a time on the main thread; the list panel is not
		/// updated.
		/// </summary>
		public async void ReplacePins(IEnumerable<DisplayServiceStation> serviceStations)
		{
			await MainThread.InvokeOnMainThreadAsync(() =>
			{
				foreach (var serviceStation in serviceStations)
				{
					OwnMap?.ReplacePin(serviceStation);
				}
			});
		}

		/// <summary>
		/// Switches between the fuel and EV modes. Passing null clears the map's stations, then the
		/// filters panel and the list panel are resynchronized and the badge is recounted under the
		/// new mode.
		/// </summary>
		public void UpdateIsShowingEv(bool isShowingEv, SearchFilterConfiguration configuration, ICatalog catalog)
		{
			IsShowingEv = isShowingEv;
			CurrentSearchFilterConfiguration = configuration;
			OwnMap?.SetServiceStations(null);


			MapFiltersPanel.UpdateIsShowingEv(isShowingEv, configuration);
			NearbyPagePanel.UpdateIsShowingEv(IsShowingEv, configuration);
			SyncBadgeNumber();
		}

		public void SelectOrderingTab(SearchType searchType, bool raiseEvent = true)
		{
			NearbyPagePanel.SelectOrderingTab(searchType, raiseEvent);
		}

		public void DeselectPin(string serviceStationId, NearbyPageControls actionOwner)
		{
			OwnMap?.DeselectPin(serviceStationId, actionOwner);
		}

		public void SelectPin(string serviceStationId)
		{
			OwnMap?.SelectPin(serviceStationId);
		}

		public void SetPlacePin(DisplayPlace placePin)
		{
			OwnMap?.SetPlace(placePin);
		}

		/// <summary>
		/// Does nothing for a null station. Otherwise it fills and shows the detail panel, hides
		/// the list panel and makes MapTouchBlocker visible over the map. The map is re-centred
		/// only when both coordinates are present, keeping the current zoom level.
		/// </summary>
		public async Task PresentServiceStationDetailPanel(DisplayServiceStation serviceStation, TimeSpan notAvailableElapsedTime)
		{
			if (serviceStation != null)
			{
				await NearbyPageServiceStation.Initialize(serviceStation, notAvailableElapsedTime, IsShowingEv);
				HideNearbyPagePanel(true);
				HideNearbyPagePanel(true);
				await NearbyPageServiceStation.Show();
				MapTouchBlocker.IsVisible = true;
				if (serviceStation != null)
				{
					if (serviceStation.Latitude.HasValue)
					{
						if (serviceStation.Longitude.HasValue)
						{
							Maui.GoogleMaps.Position center = new Maui.GoogleMaps.Position((double)serviceStation.Latitude, (double)serviceStation.Longitude);
							await CenterMap(center, true);
						}
					}
				}
			}
		}

		void OnTouchBlockerTapped(object sender, EventArgs e)
		{
		}

		public async Task ShowNearbySearchBackdrop()
		{
			// The backdrop is made visible before fading in and hidden only after fading out, so
			// it never sits invisible on top of the page.
			NearbyPageSearchBackdrop.IsVisible = true;
			await NearbyPageSearchBackdrop.FadeTo(1, 150);
		}

		public async Task HideNearbySearchBackdrop()
		{
			await NearbyPageSearchBackdrop.FadeTo(0, 150);
			NearbyPageSearchBackdrop.IsVisible = false;
		}

		/// <summary>
		/// Derives the startup region from the placeholder bounding box in the app configuration.
		/// The centre is the arithmetic midpoint of the corner latitudes and longitudes, and the
		/// radius is the larger of the two centre-to-corner distances. Example: bottom-left (40,
		/// 10) and top-right (46, 18) give the centre (43, 14); the radius is then the greater of
		/// the distances from (43, 14) to each corner.
		/// </summary>
		public async Task<Maui.GoogleMaps.MapSpan> GetBootstrapVisibleRegion()
		{
			var appConfiguration = await AppConfigurationProvider.GetAppConfiguration();
			var deltaLongitude = (appConfiguration.MapPlaceholderTopRightLongitude - appConfiguration.MapPlaceholderBottomLeftLongitude) / 2;
			var deltaLatitude = (appConfiguration.MapPlaceholderTopRightLatitude - appConfiguration.MapPlaceholderBottomLeftLatitude) / 2;
			var latitude = appConfiguration.MapPlaceholderBottomLeftLatitude + deltaLatitude;
			var longitude = appConfiguration.MapPlaceholderBottomLeftLongitude + deltaLongitude;
			var center = new Maui.GoogleMaps.Position(latitude, longitude);

			var topRightCorner = new Microsoft.Maui.Devices.Sensors.Location(appConfiguration.MapPlaceholderTopRightLatitude, appConfiguration.MapPlaceholderTopRightLongitude);
			var bottomLeftCorner = new Microsoft.Maui.Devices.Sensors.Location(appConfiguration.MapPlaceholderBottomLeftLatitude, appConfiguration.MapPlaceholderBottomLeftLongitude);

			var centerLocation = new Microsoft.Maui.Devices.Sensors.Location(latitude, longitude);

			var distanceToTopRight = Microsoft.Maui.Devices.Sensors.LocationExtensions.CalculateDistance(centerLocation, topRightCorner, Microsoft.Maui.Devices.Sensors.DistanceUnits.Kilometers);
			var distanceToBottomLeft = Microsoft.Maui.Devices.Sensors.LocationExtensions.CalculateDistance(centerLocation, bottomLeftCorner, Microsoft.Maui.Devices.Sensors.DistanceUnits.Kilometers);
			var radius = Maui.GoogleMaps.Distance.FromKilometers(Math.Max(distanceToTopRight, distanceToBottomLeft));

			var mapSpan = Maui.GoogleMaps.MapSpan.FromCenterAndRadius(center, radius);

			return mapSpan;
		}

		public void SetLoaderVisibility(bool isVisible)
		{
			this.Loader.IsVisible = isVisible;
		}

		public void SetSearchInThisAreaVisibility(bool isVisible)
		{
			this.SearchInThisArea.IsVisible = isVisible;
		}

		public Maui.GoogleMaps.MapSpan GetMapVisibleRegion()
		{
			// Returns null before the map exists.
			return this.OwnMap?.VisibleRegion;
		}

		/// <summary>
		/// Hides the panels without animation. The call-to-action's opacity is reset to 0 so that a
		/// later FadeTo(1) starts from fully transparent.
		/// </summary>
		public void HideAllPanels()
		{
			this.NearbyPagePanel.IsVisible = false;
			this.NearbyPagePanelCollapsedCta.Opacity = 0;
			this.NearbyPagePanelCollapsedCta.IsVisible = false;
			this.NearbyPageServiceStation.IsVisible = false;
		}

		public void RestorePanelsVisibility()
		{
			ShowNearbyPagePanel(true);
		}

		/// <summary>
		/// Optionally brings the list panel back, removes the touch blocker so the map accepts
		/// input again, then hides the detail panel.
		/// </summary>
		public void DismissServiceStation(bool presentPanel = true)
		{
			if (presentPanel)
			{
				ShowNearbyPagePanel(true);
			}

			this.MapTouchBlocker.IsVisible = false;
			this.NearbyPageServiceStation?.Hide();
		}

		/// <summary>
		/// The fuel and charging lists are materialized because both the filters panel and the list
		/// panel enumerate them. The filters panel is re-initialized on every call, but the list
		/// panel only on the first call. The flag is set before the await, so a second call that
		/// overlaps the first does not initialize the list panel again.
		/// </summary>
		internal async Task InitializePanels(SearchFilterConfiguration currentSearchFilterConfiguration, bool nearbyPagePanelIsInitiallyEnabled, IEnumerable<DisplayFuelType> fuelTypes, IEnumerable<DisplayFuelBrand> fuelBrands, IEnumerable<DisplayChargingType> chargingTypes, IEnumerable<DisplayConnectorType> connectorTypes, IEnumerable<SearchRadius> searchRadii, NearbyPagePanelVisualState initialNearbyPagePanelVisualState = NearbyPagePanelVisualState.Default)
		{
			CurrentSearchFilterConfiguration = currentSearchFilterConfiguration;
			var fuelTypesList = fuelTypes.ToList();
			var chargingTypesList = chargingTypes.ToList();
			await Task.Delay(500);

			await InitializeMapFiltersPanel(fuelTypesList, fuelBrands, chargingTypesList, connectorTypes, searchRadii, currentSearchFilterConfiguration);
			if (!_wasNearbyPanelInitialized)
			{
				_wasNearbyPanelInitialized = true;
				await InitializeNearbyPagePanel(fuelTypesList, chargingTypesList, currentSearchFilterConfiguration, initialNearbyPagePanelVisualState, nearbyPagePanelIsInitiallyEnabled);
			}
		}
		internal SearchFilterConfiguration GetFiltersConfigurationFromPanels()
		{
			// Returns the shared instance itself, so a caller that changes it changes the page's
			// state.
			return CurrentSearchFilterConfiguration;
		}

		internal async Task SetNearbyPagePanelVisualState(NearbyPagePanelVisualState visualState, bool isEnabled)
		{
			NearbyPagePanelCollapsedCta.IsEnabled = isEnabled;
			await NearbyPagePanel.SetVisualState(visualState, true);
		}

		/// <summary>
		/// Moves the map only when it has a visible region and the target lies more than 100 m from
		/// the current centre. Example: 0.05 km becomes 50 m and the map stays put; 0.3 km becomes
		/// 300 m and the map moves.
		/// </summary>
		internal async Task CenterMap(Maui.GoogleMaps.Position center, bool mustUseCurrentZoomLevel)
		{
			if (this.OwnMap?.VisibleRegion != null)
			{

				var centerVisibleRegion = OwnMap.VisibleRegion.Center;
				var centerVisibleRegionLocation = new Microsoft.Maui.Devices.Sensors.Location(centerVisibleRegion.Latitude, centerVisibleRegion.Longitude);
				var currentCenter = new Microsoft.Maui.Devices.Sensors.Location(center.Latitude, center.Longitude);
				var distance = Microsoft.Maui.Devices.Sensors.LocationExtensions.CalculateDistance(currentCenter, centerVisibleRegionLocation, Microsoft.Maui.Devices.Sensors.DistanceUnits.Kilometers) * 1000;
				if (distance > 100)
				{
					var mapSpan = await GetMapSpan(center, mustUseCurrentZoomLevel);
					OwnMap.SetMapSpan(mapSpan);
				}
			}
		}

		internal void SetSearchText(string searchText)
		{
			this.NearbyPageSearch.SetSearchText(searchText);
		}

		/// <summary>
		/// Copies just the ordering fuel and search type from the list panel into the shared
		/// configuration in place. It then fills the fuel wildcards, recounts the badge and reports
		/// the change with true as the second argument; the filters-sheet apply path passes false.
		/// </summary>
		async Task HandlePanelServiceStationsOrderingChanged()
		{
			var fromPanelConfiguration = NearbyPagePanel.GetFiltersConfiguration();
			CurrentSearchFilterConfiguration.FuelTypeOrderId = fromPanelConfiguration.FuelTypeOrderId;
			CurrentSearchFilterConfiguration.SearchType = fromPanelConfiguration.SearchType;
			FillEmptyFuelFiltersWithWildcard();
			SyncBadgeNumber();

			if (ActOnFilterChanged != null)
			{
				await ActOnFilterChanged(CurrentSearchFilterConfiguration, true);
			}
		}

		/// <summary>
		/// Replaces a null or empty brand or fuel-type list with the single wildcard "*".
		/// SyncBadgeNumber does not count "*", so an empty brand filter becomes ["*"] and
		/// contributes 0 to the badge. Charging and connector lists are not filled.
		/// </summary>
		void FillEmptyFuelFiltersWithWildcard()
		{
			if (CurrentSearchFilterConfiguration.FuelBrandIds == null || CurrentSearchFilterConfiguration.FuelBrandIds.Count() == 0)
			{
				CurrentSearchFilterConfiguration.FuelBrandIds = new[] { "*" };
			}

			if (CurrentSearchFilterConfiguration.FuelTypeIds == null || CurrentSearchFilterConfiguration.FuelTypeIds.Count() == 0)
			{
				CurrentSearchFilterConfiguration.FuelTypeIds = new List<string> { "*" };
			}
		}

		/// <summary>
		/// Called when a station is tapped in the list panel; it selects that station's pin on the
		/// map.
		/// </summary>
		Task PresentTappedServiceStation(string serviceStationId)
		{
			OwnMap?.SelectPin(serviceStationId);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Adapts the backdrop to the target state before the transition. The call-to-action is
		/// hidden before any change away from Collapsed, while HandlePanelVisualStateChanged shows
		/// it only after the panel has finished collapsing.
		/// </summary>
		Task HandlePanelVisualStateChanging(NearbyPagePanelVisualState currentState, NearbyPagePanelVisualState nextState)
		{
			AdaptPanelBackdrop(nextState);
			if (nextState != NearbyPagePanelVisualState.Collapsed)
			{
				AdaptPanelCta(nextState);
			}

			return Task.CompletedTask;
		}

		Task HandlePanelVisualStateChanged(NearbyPagePanelVisualState newState)
		{
			if (newState == NearbyPagePanelVisualState.Collapsed)
			{
				AdaptPanelCta(newState);
			}

			return Task.CompletedTask;
		}

		Task InitializeMapFiltersPanel(IEnumerable<DisplayFuelType> fuelTypes, IEnumerable<DisplayFuelBrand> fuelBrands, IEnumerable<DisplayChargingType> chargingTypes, IEnumerable<DisplayConnectorType> connectorTypes, IEnumerable<SearchRadius> searchRadii, SearchFilterConfiguration currentSearchFilterConfiguration)
		{
			this.MapFiltersPanel.Initialize(fuelTypes, fuelBrands, chargingTypes, connectorTypes, searchRadii, currentSearchFilterConfiguration);
			return Task.CompletedTask;
		}

		async Task InitializeNearbyPagePanel(IEnumerable<DisplayFuelType> fuelTypes, IEnumerable<DisplayChargingType> chargingTypes, SearchFilterConfiguration currentSearchFilterConfiguration, NearbyPagePanelVisualState visualState, bool isEnabled)
		{
			CurrentSearchFilterConfiguration = currentSearchFilterConfiguration;
			NearbyPagePanelCollapsedCta.IsEnabled = isEnabled;
			await NearbyPagePanel.Initialize(fuelTypes, chargingTypes, currentSearchFilterConfiguration, visualState, null, currentSearchFilterConfiguration.SearchType);
			await ShowNearbyPagePanel(false);
		}

		/// <summary>
		/// Counts the active filters for the current mode, ignoring "*", and shows the badge only
		/// when the count is above zero. Example: in EV mode, charging ["*"] and connectors ["a",
		/// "b"] give 0 + 2 = 2. All the lists it reads must be non-null.
		/// </summary>
		void SyncBadgeNumber()
		{
			int count;
			if (IsShowingEv)
			{
				var chargingCount = CurrentSearchFilterConfiguration.ChargingTypeIds.Count(i => i != "*");
				count = CurrentSearchFilterConfiguration.ConnectorTypeIds.Count(i => i != "*") + chargingCount;
			}
			else
			{
				var fuelCount = CurrentSearchFilterConfiguration.FuelTypeIds.Count(i => i != "*");
				count = fuelCount + CurrentSearchFilterConfiguration.FuelBrandIds.Count(i => i != "*");
			}

			var mustShowBadge = count > 0;

			this.NearbyPagePanel.UpdateBadge(mustShowBadge, count);
		}

		async Task HandleRequestPresentMapFiltersPanel()
		{
			// Blocks panel dragging while the sheet is up. The container starts transparent so
			// that it fades in, and the sheet is refreshed from the current configuration before
			// it is presented.
			MustPreventPanning = true;
			MapFiltersPanelContainer.Opacity = 0;
			MapFiltersPanelContainer.IsVisible = true;
			MapFiltersPanelContainer.FadeTo(1, 150);
			this.MapFiltersPanel.Update(CurrentSearchFilterConfiguration);
			await MapFiltersPanel.Present();
		}

		/// <summary>
		/// Builds a new configuration from the sheet's selections. The ordering fuel is the first
		/// selected fuel, or the list panel's current ordering when none is selected; for example,
		/// ["b", "c"] gives "b". The radius is the first selected distance or null. The search type
		/// is kept from the list panel. selectedBrandsIds and selectedDistancesIds must be
		/// non-null.
		/// </summary>
		async Task HandleRequestMapFiltersApply(List<string> selectedFuelsIds, List<string> selectedBrandsIds, List<string> selectedDistancesIds, List<string> selectedChargingIds, List<string> selectedConnectorIds)
		{
			var fromPanelConfiguration = NearbyPagePanel.GetFiltersConfiguration();
			var fuelTypeOrderId = (selectedFuelsIds != null && selectedFuelsIds.Count > 0) ? selectedFuelsIds.First() : fromPanelConfiguration.FuelTypeOrderId;

			CurrentSearchFilterConfiguration = new SearchFilterConfiguration
			{
				FuelTypeIds = selectedFuelsIds,
				FuelBrandIds = selectedBrandsIds.ToArray(),
				SearchRadiusId = selectedDistancesIds.FirstOrDefault(),
				FuelTypeOrderId = fuelTypeOrderId,
				ChargingTypeIds = selectedChargingIds,
				ConnectorTypeIds = selectedConnectorIds,
				SearchType = fromPanelConfiguration.SearchType
			};

			FillEmptyFuelFiltersWithWildcard();
			SyncBadgeNumber();
			NearbyPagePanel.SelectOrderingType(fuelTypeOrderId);
			// Hides the sheet and clears MustPreventPanning before the change is reported.
			HandleRequestMapfiltersPanelDismiss();

			if (ActOnFilterChanged != null)
			{
				await ActOnFilterChanged(CurrentSearchFilterConfiguration, false);
			}
		}

		async Task HandleRequestMapfiltersPanelDismiss()
		{
			// Fades out first and hides afterwards, then allows panel dragging again.
			await MapFiltersPanelContainer.FadeTo(0, 150);
			MapFiltersPanelContainer.IsVisible = false;
			MustPreventPanning = false;
		}

		/// <summary>
		/// Keeps the current zoom by reusing the visible region's radius when asked and when the
		/// map has a region; otherwise it uses the configured default radius in metres.
		/// </summary>
		async Task<Maui.GoogleMaps.MapSpan> GetMapSpan(Maui.GoogleMaps.Position center, bool mustUseCurrentZoomLevel)
		{
			var appConfiguration = await AppConfigurationProvider.GetAppConfiguration();
			var realRadius = mustUseCurrentZoomLevel && OwnMap?.VisibleRegion != null ? OwnMap.VisibleRegion.Radius.Meters : appConfiguration.DefaultMapRadiusM;
			var radius = Maui.GoogleMaps.Distance.FromMeters(realRadius);

			return Maui.GoogleMaps.MapSpan.FromCenterAndRadius(center, radius);
		}

		async Task AdaptPanelBackdrop(NearbyPagePanelVisualState panelVisualState)
		{
			// Only the Expanded state dims the map, to 0.8 opacity; every other state fades the
			// backdrop out and hides it.
			if (panelVisualState == NearbyPagePanelVisualState.Expanded)
			{
				Backdrop.IsVisible = true;
				await Backdrop.FadeTo(0.8, NearbyServiceStationListAnimationDuration);
			}
			else
			{
				await Backdrop.FadeTo(0, NearbyServiceStationListAnimationDuration);
				Backdrop.IsVisible = false;
			}
		}

		async Task AdaptPanelCta(NearbyPagePanelVisualState panelVisualState)
		{
			if (panelVisualState == NearbyPagePanelVisualState.Collapsed)
			{
				NearbyPagePanelCollapsedCta.IsVisible = true;
				await NearbyPagePanelCollapsedCta.FadeTo(1, 150);
			}
			else
			{
				await NearbyPagePanelCollapsedCta.FadeTo(0, 150);
				NearbyPagePanelCollapsedCta.IsVisible = false;
			}
		}

		/// <summary>
		/// Map pan callback. The first call after EnsureMap comes from the bootstrap span and only
		/// clears the flag; later calls report the new visible region.
		/// </summary>
		Task HandleMapPanned()
		{
			if (OwnMap == null)
			{
				return Task.CompletedTask;
			}

			if (!IsMapBootstrapping)
			{
				ActOnMapVisibleRegionChanged(OwnMap.VisibleRegion);
			}

			IsMapBootstrapping = false;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Creates the map only once and keeps it hidden until Initialize shows it.
		/// </summary>
		async Task EnsureMap()
		{
			if (OwnMap == null)
			{
				IsMapBootstrapping = true;

				var latestRegion = await GetBootstrapVisibleRegion();
				this.OwnMap = new NearbyPageMap();
				this.OwnMap.SetMapSpan(latestRegion);
				this.OwnMap.Configure(ActOnServiceStationSelected, ActOnServiceStationDeselected, HandleMapPanned);
				this.OwnMap.IsVisible = false;

				// These heights are read when the map is created, so the search bar, the list
				// panel and MapInjectorTarget must already be laid out; an unmeasured view reports
				// -1.
				var searchContentHeight = NearbyPageSearch.Height;
				var nearbyPageListScrollContainerContentNormalHeight = NearbyPagePanel.GetNormalRequestedHeight();
				var bottomSectionContainerHeight = MapInjectorTarget.Height;

				// With PositionProportional, y = 1 anchors the map to the bottom, and
				// WidthProportional gives it full width, while the height stays absolute. Example:
				// a 600 injector height plus a 300 panel height minus an 80 search height gives
				// 820.
				AbsoluteLayout.SetLayoutBounds(this.OwnMap, new Rect(0, 1, 1, bottomSectionContainerHeight + nearbyPageListScrollContainerContentNormalHeight - searchContentHeight));
				AbsoluteLayout.SetLayoutFlags(this.OwnMap, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional | Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
				// Index 0 places the map beneath the other children of MapInjectorTarget.
				MapInjectorTarget.Children.Insert(0, this.OwnMap);
			}
		}

		/// <summary>
		/// Runs on each pan update. Gestures are ignored while the filters sheet is shown, after a
		/// gesture has been discarded, while the panel is collapsed and during a user search.
		/// </summary>
		void HandlePanning(object sender, MR.Gestures.PanEventArgs e)
		{
			if (MustPreventPanning)
			{
				return;
			}

			if (!MustDiscardPanning && NearbyPagePanel.UniformedVisualState != NearbyPagePanelVisualState.Collapsed && !NearbyPageSearch.IsInUserSearchContext)
			{
				if (!IsPanning)
				{
					// On the first update of a gesture, the touch point decides whether a drag
					// starts: the drag handle in every state, and also the list in the Normal
					// state.
					var hitRegion = NearbyPagePanel.GetHitRegion(e.Center);
					if (hitRegion != null)
					{
						var nearbyPagePanelVisualState = NearbyPagePanel.UniformedVisualState;
						switch (nearbyPagePanelVisualState)
						{
							case NearbyPagePanelVisualState.Collapsed:
								IsPanning = hitRegion == NearbyPagePanel.PanelVisualComponents.DragRegion;
								break;
							case NearbyPagePanelVisualState.Normal:
								IsPanning = hitRegion == NearbyPagePanel.PanelVisualComponents.DragRegion || hitRegion == NearbyPagePanel.PanelVisualComponents.List;
								break;
							case NearbyPagePanelVisualState.Expanded:
								IsPanning = hitRegion == NearbyPagePanel.PanelVisualComponents.DragRegion;
								break;
						}

						PanelInitialTranslationY = NearbyPagePanel.TranslationY;
					}

					if (IsPanning)
					{
						if (OwnMap != null)
						{
							// Map scrolling is turned off so the map does not pan under the finger
							// while the panel is being dragged; HandlePanned turns it back on.
							OwnMap.UiSettings.ScrollGesturesEnabled = false;
						}

						NearbyPageSearch.EndSearchContext(null);
					}
				}
				// A gesture that did not start a drag on its first update is discarded until it
				// ends.
				MustDiscardPanning = !IsPanning;
				if (IsPanning)
				{
					var expandedY = PageContent.Height - NearbyPagePanel.GetEpxandedRequestedHeight();
					var collapsedY = PageContent.Height - NearbyPagePanel.GetCollapsedRequestedHeight();
					var desiredY = PanelInitialTranslationY + e.TotalDistance.Y;
					// The panel moves only while the target lies strictly between the expanded and
					// collapsed positions; any other update is dropped. Example: a page height of
					// 800 with an expanded height of 700 gives a minimum of 100, so a start of 400
					// with a drag of -350 (target 50) is skipped.
					if (expandedY < desiredY && collapsedY > desiredY)
					{
						NearbyPagePanel.TranslationY = desiredY;
					}
				}
			}
		}

		/// <summary>
		/// At the end of a gesture, map scrolling is restored and a dragged panel snaps into place,
		/// then both flags are reset for the next gesture.
		/// </summary>
		async void HandlePanned(object sender, MR.Gestures.PanEventArgs e)
		{
			if (OwnMap != null)
			{
				OwnMap.UiSettings.ScrollGesturesEnabled = true;
			}

			if (IsPanning)
			{
				await NearbyPagePanel.Snap();
			}

			IsPanning = false;
			MustDiscardPanning = false;
		}

		/// <summary>
		/// Animates the height from 1 to the target, updating every 16 ms over 400 ms. The finish
		/// callback makes the element visible, fixes the final height and completes the task, so
		/// callers can await the end of the animation.
		/// </summary>
		Task ExpandElement(VisualElement element, double targetHeight, string animationName)
		{
			var tcs = new TaskCompletionSource<bool>();
			new Animation(v =>
			 {
				 element.MinimumHeightRequest = element.HeightRequest = v;
			 }, 1, targetHeight).Commit(element, animationName, 16, 400, Easing.CubicIn, (x, y) =>
			 {
				 element.IsVisible = true;
				 element.MinimumHeightRequest = element.HeightRequest = targetHeight;
				 tcs.SetResult(true);
			 });

			return tcs.Task;
		}

		/// <summary>
		/// Animates the height down to 0 and completes the task on finish; the element's visibility
		/// is not changed.
		/// </summary>
		Task ShrinkElement(VisualElement element, double sourceHeight, string animationName)
		{
			var tcs = new TaskCompletionSource<bool>();
			new Animation(v =>
			 {
				 element.MinimumHeightRequest = element.HeightRequest = v;
			 }, sourceHeight, 0).Commit(element, animationName, 16, 400, Easing.CubicIn, (x, y) =>
			 {
				 tcs.SetResult(true);
			 });

			return tcs.Task;
		}

		/// <summary>
		/// The animated path resets opacity to 0 and fades in over 350 ms. The non-animated path
		/// only sets IsVisible and leaves Opacity as it was.
		/// </summary>
		public async Task ShowNearbyPageInfo(bool mustAnimate)
		{
			var height = this.NearbyPageInfo.Height;
			if (mustAnimate)
			{
				this.NearbyPageInfo.Opacity = 0;
				if (height > -1)
				{
					this.NearbyPageInfo.IsVisible = true;
					await this.NearbyPageInfo.FadeTo(1, NearbyInfoBarAnimationDuration);
				}
				else
				{
					this.NearbyPageInfo.IsVisible = true;
					await this.NearbyPageInfo.FadeTo(1, NearbyInfoBarAnimationDuration);
				}
			}
			else
			{
				this.NearbyPageInfo.IsVisible = true;
			}
		}

		public async Task HideNearbyPageInfo(bool mustAnimate)
		{
			var height = this.NearbyPageInfo.Height;
			if (mustAnimate)
			{
				if (height > -1)
				{
					await this.NearbyPageInfo.FadeTo(0, NearbyInfoBarAnimationDuration);
					this.NearbyPageInfo.IsVisible = false;
				}
				else
				{
					await this.NearbyPageInfo.FadeTo(0, NearbyInfoBarAnimationDuration);
					this.NearbyPageInfo.IsVisible = false;
				}
			}
			else
			{
				this.NearbyPageInfo.IsVisible = false;
			}
		}


		/// <summary>
		/// Hides the general info bar first; that hide is not awaited, so both fades run at the
		/// same time.
		/// </summary>
		public async Task ShowNoLocalizationInfo(bool mustAnimate)
		{
			var height = this.NearbyPageNoLocalization.Height;
			if (mustAnimate)
			{
				HideNearbyPageInfo(true);

				this.NearbyPageNoLocalization.Opacity = 0;
				if (height > -1)
				{
					this.NearbyPageNoLocalization.IsVisible = true;
					await this.NearbyPageNoLocalization.FadeTo(1, NearbyInfoBarAnimationDuration);
				}
				else
				{
					this.NearbyPageNoLocalization.IsVisible = true;
					await this.NearbyPageNoLocalization.FadeTo(1, NearbyInfoBarAnimationDuration);
				}
			}
			else
			{
				HideNearbyPageInfo(false);
				this.NearbyPageNoLocalization.IsVisible = true;
			}
		}

		public async Task HideNoLocalizationInfo(bool mustAnimate)
		{
			var height = this.NearbyPageNoLocalization.Height;
			if (mustAnimate)
			{
				if (height > -1)
				{
					await this.NearbyPageNoLocalization.FadeTo(0, NearbyInfoBarAnimationDuration);
					this.NearbyPageNoLocalization.IsVisible = false;
				}
				else
				{
					await this.NearbyPageNoLocalization.FadeTo(0, NearbyInfoBarAnimationDuration);
					this.NearbyPageNoLocalization.IsVisible = false;
				}
			}
			else
			{
				this.NearbyPageNoLocalization.IsVisible = false;
			}
		}

		/// <summary>
		/// A bar that has been laid out fades in over 350 ms; one whose Height is still -1 fades in
		/// over 250 ms.
		/// </summary>
		public async Task ShowNearbyPageLoadingError(bool mustAnimate)
		{
			var height = this.NearbyPageLoadingError.Height;
			if (mustAnimate)
			{
				this.NearbyPageLoadingError.Opacity = 0;
				if (height > -1)
				{
					this.NearbyPageLoadingError.IsVisible = true;
					await this.NearbyPageLoadingError.FadeTo(1, NearbyInfoBarAnimationDuration);
				}
				else
				{
					this.NearbyPageLoadingError.IsVisible = true;
					await this.NearbyPageLoadingError.FadeTo(1, NearbyServiceStationListAnimationDuration);
				}
			}
			else
			{
				this.NearbyPageLoadingError.IsVisible = true;
			}
		}

		public async Task HideNearbyPageLoadingError(bool mustAnimate)
		{
			var height = this.NearbyPageLoadingError.Height;
			if (mustAnimate)
			{
				if (height > -1)
				{
					await this.NearbyPageLoadingError.FadeTo(0, NearbyInfoBarAnimationDuration);
					this.NearbyPageLoadingError.IsVisible = false;
				}
				else
				{
					await this.NearbyPageLoadingError.FadeTo(0, NearbyInfoBarAnimationDuration);
					this.NearbyPageLoadingError.IsVisible = false;
				}
			}
			else
			{
				this.NearbyPageLoadingError.IsVisible = false;
			}
		}


		/// <summary>
		/// Re-applies the panel's current visual state so it returns to its position. The state is
		/// applied with animation only when the panel has been laid out; a collapsed panel also
		/// brings back its call-to-action.
		/// </summary>
		async Task ShowNearbyPagePanel(bool mustAnimate)
		{
			if (mustAnimate)
			{
				if (this.NearbyPagePanel.Height > -1)
				{
					if (NearbyPagePanel.UniformedVisualState == NearbyPagePanelVisualState.Collapsed)
					{
						this.NearbyPagePanelCollapsedCta.IsVisible = true;
						this.NearbyPagePanelCollapsedCta.FadeTo(1, 150);
					}

					this.NearbyPagePanel.IsVisible = true;
					await this.NearbyPagePanel.SetVisualState(NearbyPagePanel.VisualState, true);
				}
				else
				{
					await NearbyPagePanel.SetVisualState(NearbyPagePanel.VisualState, false);
					this.NearbyPagePanel.IsVisible = true;
				}
			}
			else
			{
				await NearbyPagePanel.SetVisualState(NearbyPagePanel.VisualState, false);
				this.NearbyPagePanel.IsVisible = true;
			}
		}

		/// <summary>
		/// For a collapsed panel that has been laid out, the panel is hidden at once and the
		/// call-to-action fades out. Otherwise the backdrop fades out on the main thread while the
		/// panel slides down by its height plus the bottom safe-area inset. Example: TranslationY
		/// 300, height 500 and inset 34 give 834.
		/// </summary>
		async Task HideNearbyPagePanel(bool mustAnimate)
		{
			if (mustAnimate)
			{
				var height = this.NearbyPagePanel.Height;
				var safeAreaInsetBottom = this.SafeAreaInsetsInfo.GetSafeAreaInsetsInfo().Bottom;
				if (height > -1)
				{
					if (NearbyPagePanel.UniformedVisualState == NearbyPagePanelVisualState.Collapsed)
					{
						this.NearbyPagePanel.IsVisible = false;
						await this.NearbyPagePanelCollapsedCta.FadeTo(0, 150);
					}
					else
					{
						MainThread.InvokeOnMainThreadAsync(async () =>
						{
							await this.Backdrop.FadeTo(0, 150);
							this.Backdrop.IsVisible = false;
						});
						await this.NearbyPagePanel.TranslateTo(0, this.NearbyPagePanel.TranslationY + height + safeAreaInsetBottom, NearbyServiceStationListAnimationDuration);
						this.NearbyPagePanel.IsVisible = false;
					}
				}
				else
				{
					this.NearbyPageServiceStation.IsVisible = false;
				}
			}
			else
			{
				this.NearbyPagePanel.IsVisible = false;
			}
		}
	}
}
