/*
 * Presents service-station search results as a stack whose collection view uses a row template
 * built in code rather than XAML. The view model passed to the constructor is the page's binding
 * context and also supplies the search query sent on taps. Each generated row binds its icon, name
 * and call-to-action icon to properties of its result item. A tap on a row raises Tapped with
 * payloads that identify the station.
 */
using Airship.Net;
using MelteZo.Core;
using MelteZo.Core.Extensions;
using MelteZo.Core.Resources.Localization;
using MelteZo.Model.Core;
using MelteZo.Service.Interfaces;
using MelteZo.Store.Modules.GetServiceStations;
using MelteZo.Store.Modules.SearchServiceStations;
using MelteZo.Ux.Interfaces;
using GetServiceStationAmount = MelteZo.Store.Modules.GetServiceStations.GetServiceStationsAppEntryActionPayload;
using SearchServiceStationAmount = MelteZo.Store.Modules.SearchServiceStations.GetServiceStationAppEntryActionPayload;

namespace MelteZo.Ux;

public partial class NearbyPageSearch : StackLayout, LocalizableElement
{
    private const double SearchResultItemHeight = 66;
    /// <summary>
    /// Evaluates to 66 × 4.5 = 297, room for four full result rows and half of a fifth.
    /// </summary>
    private const double SearchExpanderMaxHeight = SearchResultItemHeight * 4.5f;
    
    private readonly int _itemsPerLoad = 5;
    private readonly SearchServiceStationModalPageViewModel _searchServiceStationModalPageViewModel;

    public NearbyPageSearch(SearchServiceStationModalPageViewModel searchServiceStationModalPageViewModel)
    {
        // Must run before the template assignment below, because it creates
        // SearchResultsCollectionView from the XAML part of this class.
        InitializeComponent();
        
        _searchServiceStationModalPageViewModel = searchServiceStationModalPageViewModel;
        
        SearchResultsCollectionView.ItemTemplate = LoadDataTemplate();
        
        // Only the page binds to the view model. The collection view gives each templated row its
        // own result item as context, and the Icon, Name and CtaIcon bindings resolve against that
        // item.
        BindingContext = _searchServiceStationModalPageViewModel;
    }

    private void HandleAddressSearchResultTapped(object sender, TappedEventArgs e)
    {
        // The sender is the row's TapGestureRecognizer. Its binding context is inherited from the
        // row grid, so it is the tapped result item.
        BindableObject gesture = sender as BindableObject;
        var station = gesture?.BindingContext as SearchServiceStationItemViewModel;

        // When the item is a station, a details payload is raised first. The tapped payload is
        // raised after it and carries the same id plus the current search query.
        if (station != null)
        {
            Tapped?.Invoke(new NearbyServiceStationsDetailsPayload()
            {
                ServiceStationId = station.Id,
            });
        }

        Tapped?.Invoke(new ServiceStationsTappedPayload()
        {
            ServiceStationId = (gesture.BindingContext as SearchServiceStationItemViewModel)!.Id,
            Search = _searchServiceStationModalPageViewModel.SearchQuery!,
        });
    }

    private object GetResource(string key)
    {
        // Checks this view's own dictionary first, so a local entry overrides an entry with the
        // same key in the application-wide resources.
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current!.Resources[key];
    }

    private DataTemplate LoadDataTemplate()
    {
        // The factory runs once for each row the collection view creates, so every row gets its
        // own grid, child views and tap handler subscription.
        return new DataTemplate(() =>
        {
            // Four rows of 16, 40, 15 and 1 put the content in row 1 and the divider in row 3.
            // Seven columns have fixed widths totalling 98 around star column 3, which takes the
            // remaining width for the name.
            Grid grid = new Grid
            {
                BackgroundColor = (Color)GetResource("white"), ColumnSpacing = 0, HeightRequest = SearchResultItemHeight, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), RowSpacing = 0,
                
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(16) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(15) },
                    new RowDefinition { Height = new GridLength(1) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(14) },
                    new ColumnDefinition { Width = new GridLength(14) },
                    new ColumnDefinition { Width = new GridLength(12) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(14) },
                    new ColumnDefinition { Width = new GridLength(16) },
                    new ColumnDefinition { Width = new GridLength(28) },      
                },
                
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 1,    
                    }
                }
            };
            
            ((TapGestureRecognizer)grid.GestureRecognizers.FirstOrDefault()!).Tapped += HandleAddressSearchResultTapped;
            
            Image sideIcon = new Image
            {
                Aspect = Aspect.AspectFit, HeightRequest = 14, WidthRequest = 14,
            };
            sideIcon.SetBinding(Image.SourceProperty, "Icon");

            Frame sideIconFrame = new Frame
            {
                BorderColor = Colors.Transparent, 
                HasShadow = false, 
                HeightRequest = 14, 
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 0, 0), 
                VerticalOptions = LayoutOptions.Start, 
                WidthRequest = 14,
                Content = sideIcon
            };
            // Column 1 is 14 wide, matching the 14 by 14 icon frame, and column 0 gives it a 14
            // inset from the left edge.
            Grid.SetColumn(sideIconFrame, 1);
            Grid.SetRow(sideIconFrame, 1);

            Label titleLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                Style = (Style)GetResource("MontTitle2"),
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = new OnPlatform<double>
                {
                    Platforms =
                    {
                        new On
                        {
                            // The title size is 16 on iOS and 14 on Android.
                            Platform = [
                                "iOS"
                            ],
                            Value = 16d,
                        },
                        new On
                        {
                            Platform = [
                                "Android"
                            ],
                            Value = 14d,
                        },
                    },
                },
            };
            titleLabel.SetBinding(Label.TextProperty, "Name");

            // A fixed height of 40 with clipping matches row 1, so a two-line, tail-truncated
            // title cannot make the row taller.
            StackLayout textStackLayout = new StackLayout
            {
                HeightRequest = 40,
                IsClippedToBounds = true,
                Spacing = 0,
                
                Children =
                {
                    titleLabel,
                }
            };
            Grid.SetColumn(textStackLayout, 3);
            Grid.SetRow(textStackLayout, 1);
            
            Image ctaIcon = new Image
            {
                Aspect = Aspect.AspectFit, HeightRequest = 16, WidthRequest = 16,
            };
            ctaIcon.SetBinding(Image.SourceProperty, "CtaIcon");

            Frame ctaIconFrame = new Frame
            {
                BorderColor = Colors.Transparent,
                HasShadow = false, 
                HeightRequest = 20, 
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                Content = ctaIcon
            };
            // Column 5 sits between a 14-wide spacer and the 28-wide trailing column.
            Grid.SetColumn(ctaIconFrame, 5);
            Grid.SetRow(ctaIconFrame, 1);
            
            // Divider
            BoxView divider = new BoxView
            {
                BackgroundColor = (Color)GetResource("whiteThree"),
                Margin = new Thickness(14, 0, 14, 0)
            };
            // The divider spans all seven columns of the 1-high row 3. Its margins of 14 on each
            // side inset it from the row edges.
            Grid.SetColumn(divider, 0);
            Grid.SetColumnSpan(divider, 7);
            Grid.SetRow(divider, 3);
            
            // Each child has its own cell, so the order of adding only decides drawing order.
            grid.Children.Add(sideIconFrame);
            grid.Children.Add(textStackLayout);
            grid.Children.Add(ctaIconFrame);
            grid.Children.Add(divider);

            return grid;
        });
    }
}
