using System.Collections;
using System.ComponentModel;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Xform;
using NGettext;

namespace MelteZo.Ux;

/// <summary>
/// The search bar's link to its page: the callbacks given to Configure, the search context, the
/// rows of the results and the view model the results list is bound to.
/// </summary>
public partial class NearbyPageSearch : StackLayout, LocalizableElement
{
    /// <summary>
    /// Height of one result row; the 319-high results list shows about four and a half rows.
    /// </summary>
    private const double SearchResultItemHeight = 66;

    private Context ViewModel { get; } = new();

    private ModalAddressChoice? ConfirmedPosition { get; set; }

    /// <summary>
    /// The text the confirmed position was chosen with; ConfirmedPosition lasts while the entry
    /// holds this text.
    /// </summary>
    private string? ConfirmedSearchQuery { get; set; }

    /// <summary>
    /// The address choices of the latest search.
    /// </summary>
    private List<ModalAddressChoice> CurrentPositionItems
    {
        get => ViewModel.AddressChoices;
        set => ViewModel.AddressChoices = value;
    }

    /// <summary>
    /// The shortest query that is searched, as the latest search read it from the configuration.
    /// </summary>
    private int minCharacterSearch => ViewModel.MinCharacterSearch;

    private Func<Task>? ActOnCenterMapInUserLocationTapped { get; set; }
    private Func<GeotaggedEntity, Task>? ActOnAddressSearchResultTapped { get; set; }
    private Func<GeotaggedEntity, Task>? ActOnStationSearchResultTapped { get; set; }
    private Func<bool, bool, Task>? ActOnSearchStateChanged { get; set; }
    private Action? ActOnSearchBarBackIconTapped { get; set; }
    private Func<GeotaggedEntity, Task>? ActOnOpenDirectionsTapped { get; set; }

    /// <summary>
    /// True from the moment the entry takes the focus until the search ends: a result, the own
    /// position or a directions request was tapped, the entry was left empty, or the page ended
    /// it.
    /// </summary>
    public bool IsInUserSearchContext { get; private set; }

    public void Configure
    (
        CatalogProvider catalogProvider,
        AppConfigurationProvider appConfigurationProvider,
        AnalyticsProvider analyticsProvider,

        Func<Task> actOnCenterMapInUserLocationTapped,
        Func<GeotaggedEntity, Task> actOnAddressSearchResultTapped,
        Func<GeotaggedEntity, Task> actOnStationSearchResultTapped,
        Func<bool, bool, Task> actOnSearchStateChanged,
        Action actOnSearchBarBackIconTapped,

        Func<string, Task<IEnumerable<Place>>> actOnGetPlaces,
        Func<string, int, Task<IList<DisplayServiceStation>>> actOnGetServiceStations,
        Func<GeotaggedEntity, Task> actOnOpenDirectionsTapped
    )
    {
        ActOnCenterMapInUserLocationTapped = actOnCenterMapInUserLocationTapped;
        ActOnAddressSearchResultTapped = actOnAddressSearchResultTapped;
        ActOnStationSearchResultTapped = actOnStationSearchResultTapped;
        ActOnSearchStateChanged = actOnSearchStateChanged;
        ActOnSearchBarBackIconTapped = actOnSearchBarBackIconTapped;
        ActOnOpenDirectionsTapped = actOnOpenDirectionsTapped;

        ViewModel.Configure(catalogProvider, appConfigurationProvider, actOnGetPlaces, actOnGetServiceStations);
        // The results list binds to SearchResults of the view model.
        BindingContext = ViewModel;

        NearbyPageSearchTarget.Configure(HandleUserPositionTargetTapped);
        AddressResultTargetChoice.Configure(HandleAddressChoiceTapped);
        SearchEntry.Focused += HandleSearchEntered;
        SearchEntry.Unfocused += HandleSearchLeft;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        SearchEntry.Placeholder = catalog.GetString("Cerca");
        NearbyPageSearchTarget.ApplyLocalization(catalog);
    }

    /// <summary>
    /// Shows the text in the entry without searching it.
    /// </summary>
    public void SetSearchText(string searchText)
    {
        SearchEntry.TextChanged -= HandleSearchTextChanged;
        SearchEntry.Text = searchText;
        SearchEntry.TextChanged += HandleSearchTextChanged;
    }

    /// <summary>
    /// Leaves the search: the entry loses the focus and shows searchText (null keeps the text it
    /// has), the results and the choices close. The page hears of it only when a search was in
    /// progress.
    /// </summary>
    public void EndSearchContext(string? searchText)
    {
        var wasInUserSearchContext = IsInUserSearchContext;
        IsInUserSearchContext = false;

        if (searchText != null)
            SetSearchText(searchText);

        SearchEntry.Unfocus();
        NearbyPageSearchTarget.IsVisible = false;
        AddressResultTargetChoice.IsVisible = false;
        SearchResultFrame.IsVisible = false;
        LeftSearchBarIcon.IsVisible = true;
        RightSearchBarIcon.IsVisible = true;

        if (wasInUserSearchContext)
            ActOnSearchStateChanged?.Invoke(false, true);
    }

    /// <summary>
    /// A place found: icon, name over municipality and distance, and the directions icon.
    /// </summary>
    private object LoadPlaceTemplate() =>
        CreateSearchResultRow(nameof(DisplayPlace.Name), nameof(DisplayPlace.Description), HandleAddressSearchResultTapped, HandleOpenDirectionsTapped);

    /// <summary>
    /// A station found: icon, name (the brand for charging stations) over address.
    /// </summary>
    private object LoadServiceStationTemplate() =>
        CreateSearchResultRow(nameof(DisplayServiceStation.ActualName), nameof(DisplayServiceStation.Address), HandleStationSearchResultTapped, null);

    private object LoadLoadingTemplate() => CreateLoadingRow();

    /// <summary>
    /// One result row, SearchResultItemHeight high: the item's Icon, its name over its
    /// description, its CtaIcon and a separator; the paths bind against the item. rowTapped gets
    /// the taps on the row, ctaTapped those on the CtaIcon; a null handler leaves its part
    /// without a tap.
    /// </summary>
    internal static Grid CreateSearchResultRow(string namePath, string descriptionPath, EventHandler<TappedEventArgs>? rowTapped, EventHandler<TappedEventArgs>? ctaTapped)
    {
        var rowGrid = new Grid
        {
            ColumnSpacing = 0,
            HeightRequest = SearchResultItemHeight,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(14)),
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(new GridLength(14)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(14)),
                new ColumnDefinition(new GridLength(20)),
                new ColumnDefinition(new GridLength(14))
            }
        };
        rowGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "white");
        if (rowTapped != null)
        {
            var rowTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            rowTap.Tapped += rowTapped;
            rowGrid.GestureRecognizers.Add(rowTap);
        }

        var icon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 18
        };
        icon.SetBinding(Image.SourceProperty, "Icon");
        rowGrid.Add(icon, 1, 0);

        var textStack = new StackLayout
        {
            Spacing = 2,
            VerticalOptions = LayoutOptions.Center
        };
        var nameLabel = new Label
        {
            FontSize = 16,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        nameLabel.SetDynamicResource(VisualElement.StyleProperty, "MontTitle2");
        nameLabel.SetBinding(Label.TextProperty, namePath);
        textStack.Children.Add(nameLabel);
        var descriptionLabel = new Label
        {
            FontSize = 12,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "MontText5");
        descriptionLabel.SetBinding(Label.TextProperty, descriptionPath);
        textStack.Children.Add(descriptionLabel);
        rowGrid.Add(textStack, 3, 0);

        var ctaIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 16
        };
        ctaIcon.SetBinding(Image.SourceProperty, "CtaIcon");
        if (ctaTapped != null)
        {
            var ctaTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            ctaTap.Tapped += ctaTapped;
            ctaIcon.GestureRecognizers.Add(ctaTap);
        }
        rowGrid.Add(ctaIcon, 5, 0);

        var separator = new BoxView
        {
            Margin = new Thickness(14, 0, 14, 0)
        };
        separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "whiteThree");
        rowGrid.Add(separator, 0, 1);
        Grid.SetColumnSpan(separator, 7);

        return rowGrid;
    }

    private async void HandleSearchEntered(object? sender, FocusEventArgs e)
    {
        if (IsInUserSearchContext)
            return;
        IsInUserSearchContext = true;
        if (ActOnSearchStateChanged != null)
            await ActOnSearchStateChanged(true, false);
    }

    /// <summary>
    /// Leaving the entry empty backs out of the search; with text in it the results stay open.
    /// </summary>
    private void HandleSearchLeft(object? sender, FocusEventArgs e)
    {
        if (!IsInUserSearchContext || !string.IsNullOrEmpty(SearchEntry.Text))
            return;
        EndSearchContext(null);
        ActOnSearchBarBackIconTapped?.Invoke();
    }

    /// <summary>
    /// The entry keeps the place's name.
    /// </summary>
    private async void HandleAddressSearchResultTapped(object? sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is not DisplayPlace place)
            return;
        EndSearchContext(place.Name);
        if (ActOnAddressSearchResultTapped != null)
            await ActOnAddressSearchResultTapped(place);
    }

    private async void HandleStationSearchResultTapped(object? sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is not DisplayServiceStation serviceStation)
            return;
        EndSearchContext(serviceStation.ActualName);
        if (ActOnStationSearchResultTapped != null)
            await ActOnStationSearchResultTapped(serviceStation);
    }

    /// <summary>
    /// The search stays open behind the directions, so the results are there on the way back.
    /// </summary>
    private async void HandleOpenDirectionsTapped(object? sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is not GeotaggedEntity geotaggedEntity)
            return;
        if (ActOnOpenDirectionsTapped != null)
            await ActOnOpenDirectionsTapped(geotaggedEntity);
    }

    private async Task HandleUserPositionTargetTapped()
    {
        EndSearchContext(null);
        if (ActOnCenterMapInUserLocationTapped != null)
            await ActOnCenterMapInUserLocationTapped();
    }

    /// <summary>
    /// The choice is confirmed with its own text, so it survives the search that writing that
    /// text into the entry starts.
    /// </summary>
    private void HandleAddressChoiceTapped(ModalAddressChoice modalAddressChoice)
    {
        ConfirmedSearchQuery = modalAddressChoice.Item.AddressComplete;
        HandleViewClick(modalAddressChoice);
    }

    /// <summary>
    /// The results list's binding context: runs the searches through the callbacks given to
    /// Configure and holds what they found.
    /// </summary>
    internal class Context : INotifyPropertyChanged
    {
        private IEnumerable? _searchResults;
        private int _searchNumber;

        public event PropertyChangedEventHandler? PropertyChanged;

        private CatalogProvider? CatalogProvider { get; set; }
        private AppConfigurationProvider? AppConfigurationProvider { get; set; }
        private Func<string, Task<IEnumerable<Place>>>? ActOnGetPlaces { get; set; }
        private Func<string, int, Task<IList<DisplayServiceStation>>>? ActOnGetServiceStations { get; set; }

        public string? SearchQuery { get; set; }

        /// <summary>
        /// The places found, then the stations found; while they load, one loading row.
        /// </summary>
        public IEnumerable? SearchResults
        {
            get => _searchResults;
            set
            {
                if (Equals(_searchResults, value))
                    return;
                _searchResults = value;
                OnPropertyChanged(nameof(SearchResults));
            }
        }

        /// <summary>
        /// The results of the latest search that have coordinates, as address choices.
        /// </summary>
        public List<ModalAddressChoice> AddressChoices { get; set; } = [];

        public int MinCharacterSearch { get; private set; }

        /// <summary>
        /// Without actOnGetServiceStations the searches look for places only.
        /// </summary>
        internal void Configure(CatalogProvider catalogProvider, AppConfigurationProvider appConfigurationProvider, Func<string, Task<IEnumerable<Place>>> actOnGetPlaces, Func<string, int, Task<IList<DisplayServiceStation>>>? actOnGetServiceStations)
        {
            CatalogProvider = catalogProvider;
            AppConfigurationProvider = appConfigurationProvider;
            ActOnGetPlaces = actOnGetPlaces;
            ActOnGetServiceStations = actOnGetServiceStations;
        }

        /// <summary>
        /// A query shorter than AddressSearchTriggerMinLength, or blank, empties the results.
        /// Stations are looked for within ServiceStationsSearchRadiusM metres. Only the latest
        /// search writes its results: one that ends after a newer one has started is dropped.
        /// </summary>
        public async Task Search(string query)
        {
            var searchNumber = ++_searchNumber;
            var configuration = await AppConfigurationProvider!.GetAppConfiguration();
            MinCharacterSearch = configuration.AddressSearchTriggerMinLength;

            if (string.IsNullOrWhiteSpace(query) || query.Length < MinCharacterSearch)
            {
                SearchResults = null;
                AddressChoices = [];
                return;
            }

            var catalog = await CatalogProvider!.GetLocalCatalog();
            SearchResults = new List<GeotaggedEntity> { new DisplayAutocompleteResultLoading(catalog.GetString("Caricamento")) };

            var places = await ActOnGetPlaces!(query);
            var serviceStations = ActOnGetServiceStations != null
                ? await ActOnGetServiceStations(query, configuration.ServiceStationsSearchRadiusM)
                : [];

            if (searchNumber != _searchNumber)
                return;

            var results = places.Select(place => place.ToDisplayPlace(catalog))
                .Cast<GeotaggedEntity>()
                .Concat(serviceStations)
                .ToList();
            AddressChoices = ModalAddressChoice.FromGeotaggedEntities(results);
            SearchResults = results;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
