/*
 * A draggable panel lists nearby service stations, with ordering tabs and energy-type filter
 * chips, and hands every user action to callbacks instead of acting on its own. Callers run
 * Configure first, which stores the callbacks and builds the tabs, then Initialize, which builds
 * the fuel and charging chip lists, selects a tab, shows loading placeholders and sets the first
 * visual state; SetGeotaggedEntities later replaces the placeholders with real entries. List,
 * chips, icons and visibility flags all live on OwnContext, the binding context made in the
 * constructor. Every change between Collapsed, Normal and Expanded goes through SetVisualState,
 * which calls the changing callback, applies the state, runs AdaptMetrics and then calls the
 * changed callback.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autofac;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using MelteZo.Provider;
using MelteZo.Provider.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using NGettext;
using TapEventArgs = MR.Gestures.TapEventArgs;
using Color = Microsoft.Maui.Graphics.Color;
using Point = Microsoft.Maui.Graphics.Point;
using Rect = Microsoft.Maui.Graphics.Rect;
using TaskStatus = System.Threading.Tasks.TaskStatus;


namespace MelteZo.Ux
{
    public partial class NearbyPagePanel: Frame, LocalizableElement
{
    /// <summary>
    /// Set by Configure; when non-null, its UpdateStateChanged event re-runs CheckIsCheapTabEnabled
    /// through HandleChargingPriceUpdaterStateChanged.
    /// </summary>
    private ChargingPriceUpdater _chargingPriceUpdater;
    /// <summary>
    /// The callback fields below are filled by Configure, and each handler checks for null before
    /// calling one, so an unconfigured panel ignores those actions.
    /// </summary>
    private Func<Task> _actOnFilterChanged;
    private Func<NearbyPagePanelVisualState, NearbyPagePanelVisualState, Task> _actOnVisualStateChanging;
    private Func<NearbyPagePanelVisualState, Task> _actOnVisualStateChanged;
    private Func<Task> _actOnRequestPresentMapFiltersPanel;
    private Func<Task> _actOnEnterItineraryContext;
    private Func<Task> _actOnToggleMode;
    private Func<string, Task> _actOnServiceStationTapped;
    /// <summary>
    /// Lets DisplayPlaceholders return early while placeholders are already shown; KillPlaceholders
    /// clears it.
    /// </summary>
    private bool _isDisplayingPlaceholders;
    private NearbyPagePanelVisualState _visualState;
    /// <summary>
    /// Holds a deferred LINQ query, so each enumeration builds three new placeholder objects that
    /// read IsShowingEv at that moment.
    /// </summary>
    private IEnumerable<GeotaggedEntity> _singletonPlaceholders;
    private IEnumerable<VeltalixTabElement> _orderingTabs;
    private SearchType _selectedSearchType;
    /// <summary>
    /// Blocks re-entry into HandleEnterItineraryContext while its callback is still pending.
    /// </summary>
    private bool _isActing;
    private bool _isShowingEv;
    /// <summary>
    /// Blocks re-entry into HandleToggleMode while the toggle callback is still pending.
    /// </summary>
    private bool _isToggleInActing;
    private List<AbstractFuelType> _fuelTypesList;
    private List<AbstractChargingType> _chargingTypesList;
    private bool isPopupActive;
    /// <summary>
    /// Kept by ApplyLocalization.
    /// </summary>
    private ICatalog _catalog;

    /// <summary>
    /// Every private setter below has the same shape: an equal value returns at once, and any other
    /// value is stored and raises a change notification.
    /// </summary>
    private ChargingPriceUpdater ChargingPriceUpdater
    {
        get => _chargingPriceUpdater;
        set
        {
            if (Equals(_chargingPriceUpdater, value)) return;
            _chargingPriceUpdater = value;
            OnPropertyChanged();
        }
    }
    private Func<Task> ActOnFilterChanged
    {
        get => _actOnFilterChanged;
        set
        {
            if (Equals(_actOnFilterChanged, value))
                return;
            _actOnFilterChanged = value;
            OnPropertyChanged();
        }
    }
    private Func<NearbyPagePanelVisualState, NearbyPagePanelVisualState, Task> ActOnVisualStateChanging
    {
        get => _actOnVisualStateChanging;
        set
        {
            if (Equals(_actOnVisualStateChanging, value))
                return;
            _actOnVisualStateChanging = value;
            OnPropertyChanged();
        }
    }
    private Func<NearbyPagePanelVisualState, Task> ActOnVisualStateChanged
    {
        get => _actOnVisualStateChanged;
        set
        {
            if (Equals(_actOnVisualStateChanged, value))
                return;
            _actOnVisualStateChanged = value;
            OnPropertyChanged();
        }
    }
    private Func<Task> ActOnRequestPresentMapFiltersPanel
    {
        get => _actOnRequestPresentMapFiltersPanel;
        set
        {
            if (Equals(_actOnRequestPresentMapFiltersPanel, value))
                return;
            _actOnRequestPresentMapFiltersPanel = value;
            OnPropertyChanged();
        }
    }
    private Func<Task> ActOnEnterItineraryContext
    {
        get => _actOnEnterItineraryContext;
        set
        {
            if (Equals(_actOnEnterItineraryContext, value))
                return;
            _actOnEnterItineraryContext = value;
            OnPropertyChanged();
        }
    }
    private Func<Task> ActOnToggleMode
    {
        get => _actOnToggleMode;
        set
        {
            if (Equals(_actOnToggleMode, value))
                return;
            _actOnToggleMode = value;
            OnPropertyChanged();
        }
    }
    private Func<string, Task> ActOnServiceStationTapped
    {
        get => _actOnServiceStationTapped;
        set
        {
            if (Equals(_actOnServiceStationTapped, value))
                return;
            _actOnServiceStationTapped = value;
            OnPropertyChanged();
        }
    }

    private bool IsDisplayingPlaceholders
    {
        get => _isDisplayingPlaceholders;
        set
        {
            if (_isDisplayingPlaceholders == value) return;
            _isDisplayingPlaceholders = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Also raises UniformedVisualState, because that value is derived from this one.
    /// </summary>
    public NearbyPagePanelVisualState VisualState
    {
        get => _visualState;
        set
        {
            if (_visualState == value) return;
            _visualState = value;
            OnPropertyChanged(nameof(UniformedVisualState));
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Created once in the constructor and used as the BindingContext, so the XAML binds to its
    /// members.
    /// </summary>
    private Context OwnContext { get; }
    private IEnumerable<GeotaggedEntity> SingletonPlaceholders
    {
        get => _singletonPlaceholders;
        set
        {
            if (Equals(_singletonPlaceholders, value))
                return;
            _singletonPlaceholders = value;
            OnPropertyChanged();
        }
    }
    private IEnumerable<VeltalixTabElement> OrderingTabs
    {
        get => _orderingTabs;
        set
        {
            if (Equals(_orderingTabs, value))
                return;
            _orderingTabs = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Also raises IsCheaperTabSelected, which depends on this value.
    /// </summary>
    private SearchType SelectedSearchType
    {
        get => _selectedSearchType;
        set
        {
            if (_selectedSearchType == value) return;
            _selectedSearchType = value;
            OnPropertyChanged(nameof(IsCheaperTabSelected));
            OnPropertyChanged();
        }
    }
    private bool IsActing
    {
        get => _isActing;
        set
        {
            if (_isActing == value) return;
            _isActing = value;
            OnPropertyChanged();
        }
    }
    private bool IsShowingEv
    {
        get => _isShowingEv;
        set
        {
            if (_isShowingEv == value)
                return;
            _isShowingEv = value; 
            OnPropertyChanged();
        }
    }
    private bool IsToggleInActing
    {
        get => _isToggleInActing;
        set
        {
            if (_isToggleInActing == value)
                return;
            _isToggleInActing = value; 
            OnPropertyChanged();
        }
    }
    private List<AbstractFuelType> FuelTypesList
    {
        get => _fuelTypesList;
        set
        {
            if (Equals(_fuelTypesList, value))
                return;
            _fuelTypesList = value;
            OnPropertyChanged();
        }
    }
    private List<AbstractChargingType> ChargingTypesList
    {
        get => _chargingTypesList;
        set
        {
            if (Equals(_chargingTypesList, value))
                return;
            _chargingTypesList = value;
            OnPropertyChanged();
        }
    }
    private NearbyPagePanelVisualState PanelDefaultEquivalentState => NearbyPagePanelVisualState.Collapsed;
    /// <summary>
    /// Default is shown as Collapsed, so consumers never see Default: Default gives Collapsed,
    /// while Normal stays Normal.
    /// </summary>
    public NearbyPagePanelVisualState UniformedVisualState => VisualState != NearbyPagePanelVisualState.Default ? VisualState : PanelDefaultEquivalentState;
    private bool IsCheaperTabSelected => SelectedSearchType == SearchType.Cheap;
    /// <summary>
    /// The badge stays hidden until UpdateBadge reports a positive count, and the context's command
    /// routes every energy-chip tap to HandleTappedFuelTypeFilter.
    /// </summary>
    public NearbyPagePanel()
    {
        InitializeComponent();
        BadgeContainer.IsVisible = false;
        OwnContext = new Context
        {
            TappedEnergyTypeCommand = new Command<AbstractEnergyType>(HandleTappedFuelTypeFilter)
        };
        BindingContext = OwnContext;
    }
    /// <summary>
    /// Sets the fixed texts from the catalog and keeps the catalog for later use.
    /// </summary>
    public void ApplyLocalization(ICatalog catalog)
    {
        Title.Text = catalog.GetString("Stazioni");
        EmptyResultInfoTitle.Text = catalog.GetString("Nessuna stazione di servizio trovata");
        EmptyResultInfoText.Text = catalog.GetString("Purtroppo in quest’area non sono presenti stazioni di servizio convenzionate, esplora la mappa o effettua una ricerca.");
        EmptyResultInfoClose.Text = catalog.GetString("Chiudi");
        _catalog = catalog;
    }
    internal async Task Configure
    (
        CatalogProvider catalogProvider,
        ChargingPriceUpdater chargingPriceUpdater,

        Func<string, Task> actOnServiceStationTapped,
        Func<Task> actOnFilterChanged,

        Func<NearbyPagePanelVisualState, NearbyPagePanelVisualState, Task> actOnVisualStateChanging,
        Func<NearbyPagePanelVisualState, Task> actOnVisualStateChanged,

        Func<Task> actOnRequestPresentMapFiltersPanel,
        Func<Task> actOnEnterItineraryContext,

        Func<Task> actOnToggleMode
    )
        
    {
        // The local catalog is fetched here because the ordering tabs need it for their labels.
        var catalog = await catalogProvider.GetLocalCatalog();
        ChargingPriceUpdater = chargingPriceUpdater;
        // The price updater is subscribed only when one is given; without it, the cheap tab is not
        // re-checked on price updates.
        if (chargingPriceUpdater != null)
            chargingPriceUpdater.UpdateStateChanged += HandleChargingPriceUpdaterStateChanged;
        ActOnRequestPresentMapFiltersPanel = actOnRequestPresentMapFiltersPanel;
        ActOnFilterChanged = actOnFilterChanged;
        ActOnServiceStationTapped = actOnServiceStationTapped;
        ActOnVisualStateChanged = actOnVisualStateChanged;
        ActOnVisualStateChanging = actOnVisualStateChanging;
        ActOnEnterItineraryContext = actOnEnterItineraryContext;
        ActOnToggleMode = actOnToggleMode;
        // Initialize passes OrderingTabs to Tabs.Initialize, so Configure must finish before
        // Initialize runs.
        OrderingTabs = VeltalixTabElement.FromSearchType(catalog).ToList();
        Tabs.Configure(HandleTabSelected);
    }
    /// <summary>
    /// Always marks the list visible, even when placeholders are already shown, which keeps
    /// GetNormalRequestedHeight at its list height.
    /// </summary>
    internal void DisplayPlaceholders()
    {
        OwnContext.IsServiceStationListVisible = true;
        if (IsDisplayingPlaceholders)
            return;
        IsDisplayingPlaceholders = true;
        SingletonPlaceholders ??= (from _ in Enumerable.Range(0, 3) 
                                   select new DisplayServiceStationPlaceholder
                                   {
                                       Id = string.Empty,
                                       IsLoading = true,
                                       IsInEvContext = IsShowingEv,
                                       Brand = string.Empty,
                                       Name = string.Empty,
                                       Street = string.Empty,
                                       City = string.Empty,
                                       SelfPrices = new DisplayFuelPrices(),
                                       ServedPrices = new DisplayFuelPrices()
                                   });
        // The list gets fresh placeholder instances each time because the cached query is
        // enumerated again.
        OwnContext.ServiceStations = new ObservableCollection<GeotaggedEntity>(SingletonPlaceholders);
    }
    /// <summary>
    /// Turns off the loading flag on any placeholder still in the list, then empties the list and
    /// resets the flag so DisplayPlaceholders can show placeholders again.
    /// </summary>
    internal void KillPlaceholders()
    {
        if (OwnContext.ServiceStations != null)
            foreach (var station in OwnContext.ServiceStations)
            {
                if (station is DisplayServiceStationPlaceholder placeholder)
                    placeholder.IsLoading = false;
            }
        OwnContext.ServiceStations = [];
        IsDisplayingPlaceholders = false;
    }
    internal async Task Initialize
    (
        IEnumerable<DisplayFuelType> fuelTypes, 
        IEnumerable<DisplayChargingType> chargingTypes,

        SearchFilterConfiguration searchFilterConfiguration,
        NearbyPagePanelVisualState visualState,
        DisplayServiceStation boundServiceStation,

        SearchType searchType
    )
    {
        // Each display type becomes a chip wired to the shared tap command; First() below needs at
        // least one fuel type and one charging type, or it throws InvalidOperationException.
        FuelTypesList = fuelTypes.Select(s => AbstractFilterType.FromDisplayFuelType(s, OwnContext.TappedEnergyTypeCommand))
                             .Cast<AbstractFuelType>()
                             .ToList();
        FuelTypesList.First().IsFirst = true;
        ChargingTypesList = chargingTypes.Select(s => AbstractFilterType.FromDisplayChargingType(s, OwnContext.TappedEnergyTypeCommand))
                             .Cast<AbstractChargingType>()
                             .ToList();


        ChargingTypesList.First().IsFirst = true;
        // Tab ids are SearchType names, the same strings HandleTabSelected parses back.
        Tabs.Initialize(OrderingTabs, Enum.GetName(typeof(SearchType), searchType));
        SelectedSearchType = searchType;
        // Energy chips are only shown while the Cheap tab is selected.
        EnergyTypesList.IsVisible = IsCheaperTabSelected;
        DisplayPlaceholders();
        // Picks the chip set and the tab from the filter configuration before the panel moves to
        // its first state, without animation.
        UpdateIsShowingEv(searchFilterConfiguration.IsEvSearch, searchFilterConfiguration);
        await SetVisualState(visualState, false);
    }
    /// <summary>
    /// Swaps the chip set between charging and fuel types, using an empty collection when the list
    /// hasn't been built yet. The tab is selected with false for the flag that SelectOrderingTab
    /// calls raiseEvent, and the chip visibility is then matched to the configuration's search
    /// type.
    /// </summary>
    internal void UpdateIsShowingEv(bool isShowingEv, SearchFilterConfiguration configuration)
    {
	    OwnContext.EnergyTypes = isShowingEv 
		    ? new ObservableCollection<AbstractEnergyType>(ChargingTypesList ?? []) 
		    : new ObservableCollection<AbstractEnergyType>(FuelTypesList ?? []);
	    IsShowingEv = isShowingEv;
	    OwnContext.ModeIconSource = isShowingEv
		    ? "nearby_page_ev_mode.png" 
		    : "nearby_page_fuel_mode.png";
	    OwnContext.ItineraryIconSource = "icon_directions.png";
	    Tabs.SelectTab(configuration.SearchType.ToString(), false);
	    SelectedSearchType = configuration.SearchType;
	    EnergyTypesList.IsVisible = IsCheaperTabSelected;
	    CheckIsCheapTabEnabled();
    }
    internal void SelectOrderingTab(SearchType searchType, bool raiseEvent = true)
    {
        Tabs.SelectTab(searchType.ToString(), raiseEvent);
    }
    /// <summary>
    /// Selects the chip whose Id equals orderId in the current chip set; an unknown id changes
    /// nothing.
    /// </summary>
    internal void SelectOrderingType(string orderId)
    {
        var nextSelectedItem = OwnContext.EnergyTypes.FirstOrDefault(t => t.Id == orderId);
        if (nextSelectedItem != null)
            UpdateEnergyTypesListSelectedItem(nextSelectedItem);
    }
    /// <summary>
    /// A tab id that doesn't parse as SearchType is ignored; "Cheap", for example, sets
    /// SearchType.Cheap, shows the chips, then awaits the filter callback.
    /// </summary>
    internal async Task HandleTabSelected(string tabId)
    {
        if (Enum.TryParse(typeof(SearchType), tabId, out var searchType) && searchType != null)
        {
            SelectedSearchType = (SearchType) searchType;
            EnergyTypesList.IsVisible = IsCheaperTabSelected;
            if (ActOnFilterChanged != null)
                await ActOnFilterChanged();
        }
    }
    /// <summary>
    /// The three flags record how far the transition got, so the catch block knows what to undo.
    /// The states given to the changing callback are in uniformed form, so Default arrives as
    /// Collapsed.
    /// </summary>
    internal async Task SetVisualState(NearbyPagePanelVisualState visualState, bool mustAnimate)
    {
        var visualStateSet = false;
        var metricsUpdated = false;
        var changingCalled = false;
        var previousVisualState = VisualState;
        try
        {
            var previousState = UniformedVisualState;
            var nextState = visualState != NearbyPagePanelVisualState.Default
                ? visualState
                : PanelDefaultEquivalentState;
            if (ActOnVisualStateChanging != null)
                await ActOnVisualStateChanging(previousState, nextState);
            changingCalled = true;

            // Unless the panel is expanding, the list is scrolled to its first entry without
            // animation, so a smaller panel starts at the top.
            if (OwnContext.ServiceStations != null && visualState != NearbyPagePanelVisualState.Expanded && OwnContext.ServiceStations.Any())
            {
                var firstServiceStation = OwnContext.ServiceStations.First();
                ServiceStationList.ScrollTo(firstServiceStation, ScrollToPosition.Start, false);
            }
            VisualState = visualState;
            visualStateSet = true;
            await AdaptMetrics(mustAnimate);
            metricsUpdated = true;
            if (ActOnVisualStateChanged != null)
                await ActOnVisualStateChanged(nextState);
        }
        catch (Exception)
        {
            // Exceptions are swallowed; the state is rolled back only when it was applied but
            // AdaptMetrics failed. The changing callback is then called with the pair reversed. A
            // failure before the state was set leaves it as it was, and a failure in the changed
            // callback keeps the new state.
            try
            {
                if (visualStateSet && !metricsUpdated)
                {
                    if (changingCalled && ActOnVisualStateChanging != null)
                        await ActOnVisualStateChanging(VisualState, previousVisualState);
                    VisualState = previousVisualState;
                }
            }
            catch
            {
            }
        }
    }
    /// <summary>
    /// An empty sequence hides the list, which makes GetNormalRequestedHeight switch to its
    /// empty-result heights.
    /// </summary>
    internal async Task SetGeotaggedEntities(IEnumerable<GeotaggedEntity> geotaggedEntities)
    {
        OwnContext.ServiceStations = new ObservableCollection<GeotaggedEntity>(geotaggedEntities);
        OwnContext.IsServiceStationListVisible = OwnContext.ServiceStations.Count > 0;
    }
    internal SearchFilterConfiguration GetFiltersConfiguration()
    {
        var result = new SearchFilterConfiguration();
        // "*" stands for no selected chip.
        var selectedFuelTypeOrderId = (EnergyTypesList.SelectedItem as AbstractEnergyType)?.Id ?? "*";
        result.FuelTypeOrderId = selectedFuelTypeOrderId;
        result.SearchType = SelectedSearchType;
        return result;
    }
    /// <summary>
    /// Converts the hit to panel-local Y by subtracting the panel's Y and TranslationY; a hit up to
    /// 10 units above the panel still counts, and anything higher gives null. Example: hit Y 500, Y
    /// 0, TranslationY 400 gives 100, so with Tabs.Y at 120 the result is DragRegion.
    /// </summary>
    internal PanelVisualComponents? GetHitRegion(Point hitPoint)
    {
        PanelVisualComponents? result = default;
        var touchStart = hitPoint.Y - Y - TranslationY;
        if (touchStart > -10)
        {
            // Above the tabs is the drag region, between the tabs and the list container are the
            // filters, and below that is the list.
            if (Tabs.Y > touchStart)
                result = PanelVisualComponents.DragRegion;
            else if (ServiceStationListContainer.Y > touchStart)
                result = PanelVisualComponents.Filters;
            else
                result = PanelVisualComponents.List;
        }
        return result;
    }
    /// <summary>
    /// gap is the panel height visible above the parent's bottom edge, and the state whose
    /// requested height is nearest wins; ties fall to Expanded. Example: layout 800, TranslationY
    /// 450 gives gap 350; with the list visible the offsets are 286, 30 and 187, so Normal wins.
    /// </summary>
    internal async Task Snap()
    {
        var currentTranslationY = TranslationY;
        if (Parent is not VisualElement layout)
            return;
        var layoutHeight = layout.Height;
        var gap = layoutHeight - currentTranslationY;
        // height offset
        var currentCollapsedHeightOffset = Math.Abs(GetCollapsedRequestedHeight() - gap);
        var currentNormalHeightOffset = Math.Abs(GetNormalRequestedHeight() - gap);
        var currentExpandedHeightOffset = Math.Abs(GetEpxandedRequestedHeight() - gap);
        var nextVisualState = NearbyPagePanelVisualState.Expanded;
        if (currentCollapsedHeightOffset < currentNormalHeightOffset && currentCollapsedHeightOffset < currentExpandedHeightOffset)
            nextVisualState = NearbyPagePanelVisualState.Collapsed;
        else if (currentNormalHeightOffset < currentCollapsedHeightOffset && currentNormalHeightOffset < currentExpandedHeightOffset)
            nextVisualState = NearbyPagePanelVisualState.Normal;
        await SetVisualState(nextVisualState, true);
    }
    /// <summary>
    /// Besides returning a height, this sets the empty-result margin when the list is hidden, so
    /// calling it changes the layout.
    /// </summary>
    internal double GetNormalRequestedHeight()
    {
        double result;
	        if (OwnContext.IsServiceStationListVisible)
        {
            result = 320;
        }
        else
	        switch (IsCheaperTabSelected)
	        {
		        case true:
			        result = 417;
			        EmptyResultInfo.Margin = new Thickness(0, 30, 0, 0);
			        break;
		        default:
			        result = 345;
			        EmptyResultInfo.Margin = new Thickness(0, 15, 0, 0);
			        break;
	        }
        return result;
    }
    internal double GetEpxandedRequestedHeight()
    {
        return 537;
    }
    internal double GetCollapsedRequestedHeight()
    {
        return 64;
    }
    /// <summary>
    /// The badge is hidden when badgeNumber is zero or negative, even if isVisible is true.
    /// </summary>
    internal void UpdateBadge(bool isVisible, int badgeNumber)
    {
        Badge.Text = badgeNumber.ToString();
        BadgeContainer.IsVisible = isVisible && badgeNumber > 0;
    }
    private async void HandleShowMapFiltersPanel(object sender, EventArgs e)
    {
        if (ActOnRequestPresentMapFiltersPanel != null)
            await ActOnRequestPresentMapFiltersPanel();
    }
    /// <summary>
    /// Concurrent taps are dropped while the itinerary callback is pending.
    /// </summary>
    private async void HandleEnterItineraryContext(object sender, EventArgs e)
    {
        if (IsActing)
            return;
        IsActing = true;
        if (ActOnEnterItineraryContext != null)
            await ActOnEnterItineraryContext();
        IsActing = false;
    }
    /// <summary>
    /// Only the first touch is used, shifted by TranslationY. A tap on the expanded panel returns
    /// it to Normal, and a collapsed or default panel opens to Normal. In Normal, a tap on the list
    /// expands the panel unless the sender's context shows the empty-result info, and a tap on the
    /// filters collapses it.
    /// </summary>
    private async void HandleServiceStationsListContainerTapped(object sender, TapEventArgs e)
    {
        if (e.NumberOfTouches == 0)
            return;
        var location = e.Touches[0].Location;
        var touchStart = location.Y + TranslationY;
        switch (VisualState)
        {
            case NearbyPagePanelVisualState.Expanded:
            {
                await SetVisualState(NearbyPagePanelVisualState.Normal, true);
                break;
            }
            case NearbyPagePanelVisualState.Normal:
            {
                if (IsServiceStationListRect(touchStart))
                { 
                    if (sender is not Layout { BindingContext: Context { IsServiceStationsEmptyInfoVisible: true } })
                        await SetVisualState(NearbyPagePanelVisualState.Expanded, true);
                }
                else if (IsFiltersRect(touchStart))
                    await SetVisualState(NearbyPagePanelVisualState.Collapsed, true);
                break;
            }
            case NearbyPagePanelVisualState.Default:
            case NearbyPagePanelVisualState.Collapsed:
            {
                await SetVisualState(NearbyPagePanelVisualState.Normal, true);
                break;
            }
            default:
            {
                // Any state not handled above is reported as out of range.
                throw new ArgumentOutOfRangeException($"{VisualState.ToString()} can't be tapped");
            }
        }
    }
    /// <summary>
    /// The bound entity's Id goes to the callback; entities whose Id is null are ignored.
    /// </summary>
    private async void HandleServiceStationTapped(object sender, EventArgs e)
    {
        if (sender is VisualElement element)
        {
            var context = element.BindingContext as GeotaggedEntity;
            if (ActOnServiceStationTapped != null)
                if (context?.Id != null)
                    await ActOnServiceStationTapped(context.Id);
        }
    }
    /// <summary>
    /// Closing the empty-result info collapses the panel instead of hiding only the message.
    /// </summary>
    private async void HandleCloseEmptyResultInfoTapped(object sender, EventArgs e)
    {
        await SetVisualState(NearbyPagePanelVisualState.Collapsed, true);
    }
    /// <summary>
    /// Each tap on the handle moves one step through the cycle Collapsed, Normal, Expanded,
    /// Collapsed; Default counts as Collapsed.
    /// </summary>
    private async void HandleHandleTapped(object sender, EventArgs e)
    {
        switch (VisualState)
        {
            case NearbyPagePanelVisualState.Default:
            case NearbyPagePanelVisualState.Collapsed:
                await SetVisualState(NearbyPagePanelVisualState.Normal, true);
                break;
            case NearbyPagePanelVisualState.Normal:
                await SetVisualState(NearbyPagePanelVisualState.Expanded, true);
                break;
            case NearbyPagePanelVisualState.Expanded:
                await SetVisualState(NearbyPagePanelVisualState.Collapsed, true);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }  
    /// <summary>
    /// Acts only when UpdateEnergyTypesListSelectedItem reports a change; the filter callback's
    /// task is started but not awaited.
    /// </summary>
    private void HandleTappedFuelTypeFilter(AbstractEnergyType tappedItem)
    {
        if (!UpdateEnergyTypesListSelectedItem(tappedItem))
            return;
        TrackFilterAnalyticsEvent();
        ActOnFilterChanged?.Invoke();
    }
    /// <summary>
    /// Drops repeated toggle taps until the mode callback finishes.
    /// </summary>
    private async void HandleToggleMode(object sender, EventArgs e)
    {
	    if (IsToggleInActing)
		    return;
	    IsToggleInActing = true;
	    if (ActOnToggleMode != null)
		    await ActOnToggleMode();
	    IsToggleInActing = false;
    }
    /// <summary>
    /// Each price updater state change re-checks whether the cheap tab should be enabled.
    /// </summary>
    private void HandleChargingPriceUpdaterStateChanged(object sender, EventArgs e)
    {
        CheckIsCheapTabEnabled();
    }
}
}
