/*
 * Builds one itinerary stage's place search in code: a rounded search box with an icon and an
 * entry, a hidden row for the utilizer's own position, and a scrolling list of results bound to a
 * NearbyPageSearch.Context view model. Configure gives the view model its providers and place
 * lookup and hooks up the two tap callbacks. Initialize then picks the placeholder and decides
 * whether the own-position row shows. Each text edit stores the query and runs a search, and the
 * list shows the resulting SearchResults through a template selector. Tapping a place passes it to
 * the callback.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using Microsoft.Maui.Controls.Shapes;
using NGettext;

namespace MelteZo.Ux;

/// <summary>
/// The search for one stage of an itinerary: an entry, the row that offers the utilizer's own
/// position, and the places found. Searches and rows are NearbyPageSearch's, without stations.
/// </summary>
public class DirectionStageSearch : StackLayout, LocalizableElement
{
    /// <summary>
    /// The view model is created here and set as BindingContext at the end of the constructor, so
    /// the results list binds to its SearchResults.
    /// </summary>
    private readonly NearbyPageSearch.Context ViewModel = new();
    private readonly VeltalixEntry SearchEntry;
    private readonly NearbyPageSearchTarget UseMyPositionTarget;

    public DirectionStageSearch()
    {
        var searchFrame = new Border
        {
            HeightRequest = 50,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0),
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) }
        };
        // Colours come from dynamic resources by key, so they follow the app's resource dictionary
        // at run time.
        searchFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "white");
        searchFrame.SetDynamicResource(Border.StrokeProperty, "whiteThree");

        var searchGrid = new Grid
        {
            ColumnSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(new GridLength(50))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(48)),
                new ColumnDefinition(GridLength.Star)
            }
        };
        var searchIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("search_icon.png"),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 16
        };
        searchGrid.Add(searchIcon, 0, 0);

        SearchEntry = new VeltalixEntry
        {
            ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        SearchEntry.SetValue(VeltalixEntry.IsBorderlessProperty, true);
        SearchEntry.SetDynamicResource(Entry.FontFamilyProperty, "MontserratMedium");
        SearchEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "slateGrey50");
        SearchEntry.SetDynamicResource(Entry.TextColorProperty, "darkBlueGrey");
        // Every change of text, typed or set in code, starts a search; EndSearchContext detaches
        // this handler so it can set text without one.
        SearchEntry.TextChanged += HandleSearchTextChanged;
        searchGrid.Add(SearchEntry, 1, 0);

        searchFrame.Content = searchGrid;
        Children.Add(searchFrame);

        // Hidden until Initialize learns that geolocation is granted.
        UseMyPositionTarget = new NearbyPageSearchTarget
        {
            HeightRequest = 48,
            IsVisible = false,
            Margin = new Thickness(0, 8, 0, 0)
        };
        Children.Add(UseMyPositionTarget);

        var searchResultsLayout = new StackLayout
        {
            Spacing = 0
        };
        // Places get a tappable row and loading placeholders a row without a tap handler; both
        // reuse NearbyPageSearch's row factory.
        BindableLayout.SetItemTemplateSelector(searchResultsLayout, new GeotaggedEntitySelector
        {
            PlaceTemplate = new DataTemplate(LoadPlaceTemplate),
            LoadingTemplate = new DataTemplate(LoadLoadingTemplate)
        });
        searchResultsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(NearbyPageSearch.Context.SearchResults));
        Children.Add(new ScrollView
        {
            Orientation = ScrollOrientation.Vertical,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            Content = searchResultsLayout
        });

        BindingContext = ViewModel;
    }

    private Func<GeotaggedEntity, Task>? ActOnAddressSearchResultTapped { get; set; }

    private bool IsStartingPositionForItinerary { get; set; }

    private ICatalog? Catalog { get; set; }

    public void Configure
    (
        CatalogProvider catalogProvider,
        AppConfigurationProvider appConfigurationProvider,
        AnalyticsProvider analyticsProvider,
        Func<GeotaggedEntity, Task> actOnAddressSearchResultTapped,
        Func<Task> actOnUseMyPositionTapped,
        Func<string, Task<IEnumerable<Place>>> actOnGetPlaces
    )
    {
        // The place lookup goes to the view model for searching, while the result-tap callback
        // stays in this view and the own-position callback goes to its row.
        ViewModel.Configure(catalogProvider, appConfigurationProvider, actOnGetPlaces, null);
        ActOnAddressSearchResultTapped = actOnAddressSearchResultTapped;
        UseMyPositionTarget.Configure(actOnUseMyPositionTapped);
    }

    /// <summary>
    /// The own position is offered only when the utilizer lets the app read it; the entry asks
    /// for the starting point or for the destination.
    /// </summary>
    public void Initialize(bool isStartingPositionForItinerary, bool isGeolocationGranted)
    {
        IsStartingPositionForItinerary = isStartingPositionForItinerary;
        UseMyPositionTarget.IsVisible = isGeolocationGranted;
        UpdatePlaceholder();
    }

    public void FocusEntry()
    {
        FocusStateUtils.SetFocused(SearchEntry, true);
    }

    /// <summary>
    /// Leaves the search with searchText in the entry, without searching it, and no results.
    /// </summary>
    public void EndSearchContext(string searchText)
    {
        // Detaching around the assignment keeps the new text from firing HandleSearchTextChanged,
        // so no search runs for it.
        SearchEntry.TextChanged -= HandleSearchTextChanged;
        SearchEntry.Text = searchText;
        SearchEntry.TextChanged += HandleSearchTextChanged;
        FocusStateUtils.SetFocused(SearchEntry, false);
        // Clearing SearchResults empties the bound list.
        ViewModel.SearchResults = null;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        Catalog = catalog;
        UseMyPositionTarget.ApplyLocalization(catalog);
        UpdatePlaceholder();
    }

    /// <summary>
    /// Needs the catalog, so it waits for ApplyLocalization.
    /// </summary>
    private void UpdatePlaceholder()
    {
        // Until a catalog arrives the placeholder is left as it is; whichever of Initialize and
        // ApplyLocalization runs last sets the final text.
        if (Catalog != null)
            SearchEntry.Placeholder = IsStartingPositionForItinerary
                ? Catalog.GetString("Punto di partenza")
                : Catalog.GetString("Destinazione");
    }

    private object LoadPlaceTemplate() =>
        NearbyPageSearch.CreateSearchResultRow(nameof(DisplayPlace.Name), nameof(DisplayPlace.Description), HandleAddressSearchResultTapped, null);

    private object LoadLoadingTemplate() =>
        NearbyPageSearch.CreateSearchResultRow(nameof(DisplayAutocompleteResultLoading.Name), nameof(DisplayAutocompleteResultLoading.Address), null, null);

    private async void HandleSearchTextChanged(object? sender, TextChangedEventArgs e)
    {
        // SearchQuery is set before awaiting Search so the view model holds the text being
        // searched; as an async void handler, nothing awaits it.
        ViewModel.SearchQuery = SearchEntry.Text;
        await ViewModel.Search(SearchEntry.Text);
    }

    private async void HandleAddressSearchResultTapped(object? sender, TappedEventArgs e)
    {
        // The tapped row's BindingContext is its item; anything that is not a DisplayPlace is
        // ignored.
        if ((sender as BindableObject)?.BindingContext is not DisplayPlace place)
            return;
        if (ActOnAddressSearchResultTapped != null)
            await ActOnAddressSearchResultTapped(place);
    }
}
