/*
 * Builds a location search bar in code rather than XAML, with a hidden target panel, a bordered
 * grid holding a search icon, text entry, separator and locate icon, an address choice panel, and
 * a scrollable results list. The results list binds to "SearchResults" and picks each item's
 * template through a GeotaggedEntitySelector. Focus and text events switch parts on and off and
 * pass the query to ViewModel.Search. ConfirmedPosition and ConfirmedSearchQuery are shared by the
 * handlers: whenever the entry text no longer equals ConfirmedSearchQuery, the confirmed position
 * is dropped.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Platform;

namespace MelteZo.Ux;

public partial class NearbyPageSearch : StackLayout, LocalizableElement
{
    /// <summary>
    /// Shown when the grid or the locate icon is tapped, and hidden again when FindBestMatch
    /// reveals the results.
    /// </summary>
    private NearbyPageSearchTarget NearbyPageSearchTarget;
    private Border SearchFrame;
    private Image LeftSearchBarIcon;
    private VeltalixEntry SearchEntry;
    private Image RightSearchBarIcon;
    private NearbyPageSearchAddressTargetChoice AddressResultTargetChoice;
    private Frame SearchResultFrame;
    private ScrollView SearchResultScrollable;

    public NearbyPageSearch()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Resources must be replaced first because FindStaticResource reads it. Children are stacked
    /// in insertion order: target, search bar, address choice, results.
    /// </summary>
    private void InitializeComponent()
    {
        var placeTemplate = new DataTemplate(LoadPlaceTemplate);
        var loadingTemplate = new DataTemplate(LoadLoadingTemplate);
        var serviceStationTemplate = new DataTemplate(LoadServiceStationTemplate);

        Resources = new ResourceDictionary
        {
            { "PlaceTemplate", placeTemplate },
            { "LoadingTemplate", loadingTemplate },
            { "ServiceStationTemplate", serviceStationTemplate }
        };

        var geotaggedEntitySelector = new GeotaggedEntitySelector
        {
            LoadingTemplate = loadingTemplate,
            PlaceTemplate = placeTemplate,
            ServiceStationTemplate = serviceStationTemplate
        };
        Resources.Add("GeotaggedEntitySelector", geotaggedEntitySelector);

        NearbyPageSearchTarget = new NearbyPageSearchTarget
        {
            HeightRequest = 48,
            IsVisible = false
        };
        Children.Add(NearbyPageSearchTarget);

        SearchFrame = new Border
        {
            HeightRequest = 50,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0, 0, 0, 0),
            StrokeThickness = 1,
            TranslationY = -2,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) }
        };
        SearchFrame.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("white"));
        SearchFrame.SetValue(Border.StrokeProperty, FindStaticResource("whiteThree"));

        var searchGrid = new Grid
        {
            ColumnSpacing = 0,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 0, 0, 0),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(50))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(48)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(1)),
                new ColumnDefinition(new GridLength(40))
            }
        };
        var gridTap = new TapGestureRecognizer();
        gridTap.Tapped += HandleGridTapped;
        searchGrid.GestureRecognizers.Add(gridTap);

        LeftSearchBarIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 16,
            Source = ImageSource.FromFile("search_icon.png"),
            WidthRequest = 16
        };
        var leftIconBorder = new Border
        {
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(0, 0, 0, 0),
            Stroke = Brush.Transparent,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 20,
            Content = LeftSearchBarIcon
        };
        var leftIconTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        leftIconTap.Tapped += HandleLeftSearchBarIconTapped;
        leftIconBorder.GestureRecognizers.Add(leftIconTap);
        searchGrid.Add(leftIconBorder, 0, 0);

        SearchEntry = new VeltalixEntry
        {
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Start,
            Placeholder = "Cerca",
            VerticalOptions = LayoutOptions.Center
        };
        SearchEntry.SetValue(VeltalixEntry.IsBorderlessProperty, true);
        SearchEntry.SetValue(Entry.FontFamilyProperty, FindStaticResource("MontserratMedium"));
        SearchEntry.SetValue(Entry.PlaceholderColorProperty, FindStaticResource("slateGrey50"));
        SearchEntry.SetValue(Entry.TextColorProperty, FindStaticResource("darkBlueGrey"));
        SearchEntry.Focused += HandleSearchFocused;
        SearchEntry.TextChanged += HandleSearchTextChanged;
        SearchEntry.Unfocused += HandleSearchFocused;
        searchGrid.Add(SearchEntry, 1, 0);

        var separator = new BoxView
        {
            HeightRequest = 50,
            Margin = new Thickness(0, 8, 0, 8),
            VerticalOptions = LayoutOptions.CenterAndExpand,
            WidthRequest = 1
        };
        separator.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("whiteThree"));
        searchGrid.Add(separator, 2, 0);

        RightSearchBarIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 16,
            Source = ImageSource.FromFile("localize_icon.png"),
            WidthRequest = 16
        };
        var rightIconFrame = new Frame
        {
            BorderColor = Colors.Transparent,
            HasShadow = false,
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(0, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 20,
            Content = RightSearchBarIcon
        };
        var rightIconTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        rightIconTap.Tapped += HandleRightSearchBarIconTapped;
        rightIconFrame.GestureRecognizers.Add(rightIconTap);
        searchGrid.Add(rightIconFrame, 3, 0);

        SearchFrame.Content = searchGrid;
        Children.Add(SearchFrame);

        AddressResultTargetChoice = new NearbyPageSearchAddressTargetChoice
        {
            IsVisible = false,
            Margin = new Thickness(15, 20)
        };
        Children.Add(AddressResultTargetChoice);

        var searchResultsLayout = new StackLayout
        {
            Margin = new Thickness(0),
            Spacing = 0
        };
        BindableLayout.SetItemTemplateSelector(searchResultsLayout, geotaggedEntitySelector);
        searchResultsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SearchResults");

        SearchResultScrollable = new ScrollView
        {
            BackgroundColor = Colors.Transparent,
            HeightRequest = 319,
            Orientation = ScrollOrientation.Vertical,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            Content = searchResultsLayout
        };

        SearchResultFrame = new Frame
        {
            CornerRadius = 0,
            HasShadow = false,
            IsVisible = false,
            Padding = new Thickness(0, 0, 0, 0),
            TranslationY = -2,
            Content = SearchResultScrollable
        };
        SearchResultFrame.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("white"));
        SearchResultFrame.SetValue(Microsoft.Maui.Controls.Frame.BorderColorProperty, FindStaticResource("whiteThree"));
        Children.Add(SearchResultFrame);
    }

    /// <summary>
    /// Looks in the control's own dictionary first, then in the application's. It returns null when
    /// neither has the key, for example when Application.Current is null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }

    private async void HandleLeftSearchBarIconTapped(object sender, TappedEventArgs e)
    {
        // The text is saved before focusing and written back afterwards, so FindBestMatch sees the
        // same query as before the tap.
        string text = SearchEntry.Text;
        await FocusStateUtils.SetFocused(SearchEntry, true);

        SearchEntry.Text = text;

        await FindBestMatch();
    }

    private async void HandleRightSearchBarIconTapped(object sender, TappedEventArgs e)
    {
        NearbyPageSearchTarget.IsVisible = true;

        if (ConfirmedPosition != null)
        {
            // Invariant formatting keeps a dot as the decimal mark in every culture, so ";" stays
            // the only separator, e.g. "45.5;9.2".
            await ViewModel.Search(
                FormattableString.Invariant($"{ConfirmedPosition.Position.Latitude};{ConfirmedPosition.Position.Longitude}")
            );
        }
    }

    private async void HandleGridTapped(object sender, EventArgs e)
    {
        NearbyPageSearchTarget.IsVisible = true;

        if (ConfirmedPosition != null)
        {
            await ViewModel.Search(
                FormattableString.Invariant($"{ConfirmedPosition.Position.Latitude};{ConfirmedPosition.Position.Longitude}")
            );
        }
    }

    /// <summary>
    /// Writing Text raises TextChanged, which searches again and keeps this position only if
    /// ConfirmedSearchQuery equals the new address.
    /// </summary>
    private void HandleViewClick(ModalAddressChoice modalAddressChoice)
    {
        ConfirmedPosition = modalAddressChoice;
        SearchEntry.Text = modalAddressChoice.Item.AddressComplete;
    }

    /// <summary>
    /// Handles both Focused and Unfocused. Both icons hide while editing and return on unfocus, and
    /// the results close only if the entry is left empty.
    /// </summary>
    private async void HandleSearchFocused(object sender, FocusEventArgs args)
    {
        LeftSearchBarIcon.IsVisible = !args.IsFocused;
        RightSearchBarIcon.IsVisible = !args.IsFocused;
        SearchEntry.ClearButtonVisibility = args.IsFocused ? ClearButtonVisibility.WhileEditing : ClearButtonVisibility.Never;

        if (!args.IsFocused)
        {
            AddressResultTargetChoice.IsVisible = false;
            if (SearchEntry.Text == null || SearchEntry.Text.Length == 0)
            {
                LeftSearchBarIcon.IsVisible = true;
                SearchResultFrame.IsVisible = false;
            }
        }
        else
        {
            AddressResultTargetChoice.IsVisible = true;
        }
    }

    private async void HandleSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        // Mostra solo in caso di ricerca, in caso di cancellazione non mostrare
        SearchResultFrame.IsVisible = SearchEntry.Text != string.Empty;

        ViewModel.SearchQuery = SearchEntry.Text;

        await ViewModel.Search(SearchEntry.Text);

        // Once the query drifts from the confirmed one, the earlier chosen position no longer
        // applies.
        if (ConfirmedSearchQuery != SearchEntry.Text)
        {
            ConfirmedPosition = null;
        }
    }

    /**
    Trova il miglior match della query di ricerca e aggiorna la UI e gli ItemsSource dell'AddresResultTargetChoice
    con i risultati della ricerca.\n

    Se La query di ricerca non e valida, resetta i risultati della ricerca e nasconde la UI.
    */
    public async Task FindBestMatch()
    {
        // With a confirmed position and cached items, those items are published. Results are shown
        // only if the text still equals the confirmed query; otherwise the position is dropped and
        // nothing is shown.
        if (ConfirmedPosition != null)
        {
            if (CurrentPositionItems.Count > 0)
            {
                AddressResultTargetChoice.ItemsSource = CurrentPositionItems;
                ViewModel.SearchResults = CurrentPositionItems;

                if (ConfirmedSearchQuery != SearchEntry.Text)
                {
                    ConfirmedPosition = null;
                    return;
                }

                AddressResultTargetChoice.IsVisible = true;
                SearchResultFrame.IsVisible = true;
                NearbyPageSearchTarget.IsVisible = false;

                return;
            }
        }

        // Whitespace-only text, e.g. "   ", resets everything however long it is.
        if (
            SearchEntry.Text == null ||
            string.IsNullOrWhiteSpace(SearchEntry.Text) ||
            SearchEntry.Text.Length < minCharacterSearch
        )
        {
            AddressResultTargetChoice.IsVisible = false;
            SearchResultFrame.IsVisible = false;
            ViewModel.SearchQuery = null;
            ViewModel.SearchResults = null;
            // A fresh empty list ensures a later publish does not resurface stale items.
            CurrentPositionItems = new List<ModalAddressChoice>();

            return;
        }

        AddressResultTargetChoice.ItemsSource = CurrentPositionItems;
        ViewModel.SearchResults = CurrentPositionItems;

        if (ConfirmedSearchQuery != SearchEntry.Text)
        {
            ConfirmedPosition = null;
            return;
        }

        AddressResultTargetChoice.IsVisible = true;
        SearchResultFrame.IsVisible = true;
        NearbyPageSearchTarget.IsVisible = false;
    }
}
