/*
 * Builds the panel's view tree in code, wiring tap handlers and bindings to its binding context.
 */
using CommunityToolkit.Maui.Converters;
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
    /// <summary>
    /// Resources is filled before any FindResource call, and keys missing there fall back to the
    /// application resources.
    /// </summary>
    private void InitializeComponent()
    {
        var multiMathExpressionConverter = new MultiMathExpressionConverter();
        var fuelTypeTemplate = new DataTemplate(LoadFuelTypeTemplate);
        var serviceStationItemTemplate = new DataTemplate(LoadServiceStationItemTemplate);
        var chargingStationItemTemplate = new DataTemplate(LoadChargingStationItemTemplate);
        var serviceStationPlaceholderTemplate = new DataTemplate(LoadServiceStationPlaceholderTemplate);
        var serviceStationSelector = new ServiceStationSelector
        {
            ChargingStationItemTemplate = chargingStationItemTemplate,
            ServiceStationItemTemplate = serviceStationItemTemplate,
            ServiceStationPlaceholderTemplate = serviceStationPlaceholderTemplate
        };

        Resources = new ResourceDictionary
        {
            { "MultiMathExpressionConverter", multiMathExpressionConverter },
            { "FuelTypeTemplate", fuelTypeTemplate },
            { "ServiceStationItemTemplate", serviceStationItemTemplate },
            { "ChargingStationItemTemplate", chargingStationItemTemplate },
            { "ServiceStationPlaceholderTemplate", serviceStationPlaceholderTemplate },
            { "ServiceStationSelector", serviceStationSelector }
        };

        object FindResource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

        HasShadow = false;
        Margin = new Thickness(0);
        Padding = new Thickness(0);
        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

        VisibleContainer = new StackLayout
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            Spacing = 0
        };

        DragRegion = new BoxView
        {
            CornerRadius = new CornerRadius(3),
            HeightRequest = 4,
            HorizontalOptions = LayoutOptions.Center,
            InputTransparent = true,
            Margin = new Thickness(0, 16, 0, 7),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 38
        };
        DragRegion.SetValue(VisualElement.BackgroundColorProperty, FindResource("whiteThree"));
        var dragRegionTap = new TapGestureRecognizer();
        dragRegionTap.Tapped += HandleHandleTapped;
        DragRegion.GestureRecognizers.Add(dragRegionTap);
        VisibleContainer.Children.Add(DragRegion);

        var header = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(30, 0, 30, 12),
            Orientation = StackOrientation.Horizontal,
            Spacing = 0
        };

        Title = new Label
        {
            FontSize = 20,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Text = "*Stazioni",
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Title.SetValue(VisualElement.StyleProperty, FindResource("MontTitle1"));
        header.Children.Add(Title);

        var modeToggle = new Border
        {
            HeightRequest = 40,
            Margin = new Thickness(0, 0, 15, 0),
            StrokeThickness = 1,
            WidthRequest = 40,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) }
        };
        modeToggle.SetValue(Border.StrokeProperty, FindResource("whiteThree"));
        var modeToggleTap = new TapGestureRecognizer();
        modeToggleTap.Tapped += HandleToggleMode;
        modeToggle.GestureRecognizers.Add(modeToggleTap);
        var modeIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 18
        };
        modeIcon.SetBinding(Image.SourceProperty, "ModeIconSource");
        modeToggle.Content = modeIcon;
        header.Children.Add(modeToggle);

        var iconsLayout = new AbsoluteLayout
        {
            HeightRequest = 40,
            HorizontalOptions = LayoutOptions.End,
            WidthRequest = 101
        };

        IconsContainer = new Grid();
        IconsContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        IconsContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var iconsBorder = new Border
        {
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) }
        };
        AbsoluteLayout.SetLayoutBounds(iconsBorder, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(iconsBorder, AbsoluteLayoutFlags.All);
        iconsBorder.SetValue(Border.StrokeProperty, FindResource("whiteThree"));

        var iconsGrid = new Grid
        {
            ColumnSpacing = 0,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.Center
        };
        iconsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
        iconsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        iconsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
        iconsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        var itineraryButton = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(16, 7),
            Spacing = 0,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(itineraryButton, 0);
        Grid.SetRow(itineraryButton, 0);
        var itineraryTap = new TapGestureRecognizer();
        itineraryTap.Tapped += HandleEnterItineraryContext;
        itineraryButton.GestureRecognizers.Add(itineraryTap);
        var itineraryIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 18
        };
        itineraryIcon.SetBinding(Image.SourceProperty, "ItineraryIconSource");
        itineraryButton.Children.Add(itineraryIcon);
        iconsGrid.Children.Add(itineraryButton);

        var iconsSeparator = new BoxView
        {
            HeightRequest = 20,
            Margin = new Thickness(0, 6),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 1
        };
        iconsSeparator.SetValue(BoxView.ColorProperty, FindResource("whiteThree"));
        Grid.SetColumn(iconsSeparator, 1);
        Grid.SetRow(iconsSeparator, 0);
        iconsGrid.Children.Add(iconsSeparator);

        var filtersButton = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(16, 7),
            Spacing = 0,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(filtersButton, 2);
        Grid.SetRow(filtersButton, 0);
        var filtersTap = new TapGestureRecognizer();
        filtersTap.Tapped += HandleShowMapFiltersPanel;
        filtersButton.GestureRecognizers.Add(filtersTap);
        filtersButton.Children.Add(new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("filter_actionable_icon.png"),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 18
        });
        iconsGrid.Children.Add(filtersButton);

        iconsBorder.Content = iconsGrid;
        IconsContainer.Children.Add(iconsBorder);

        BadgeContainer = new Border
        {
            BackgroundColor = new Color(0.9411765f, 0.22745098f, 0.2784314f, 1f),
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.Start,
            TranslationY = -9,
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = 18,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
        };
        Grid.SetColumn(BadgeContainer, 0);
        Grid.SetRow(BadgeContainer, 0);
        BadgeContainer.SetBinding(VisualElement.TranslationXProperty, new MultiBinding
        {
            Converter = multiMathExpressionConverter,
            ConverterParameter = "x0 - 10",
            Bindings = { new Binding("Width", source: IconsContainer) }
        });

        Badge = new Label
        {
            FontSize = 9,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "10",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Badge.SetValue(Label.FontFamilyProperty, FindResource("MontserratBold"));
        Badge.SetValue(Label.TextColorProperty, FindResource("white"));
        BadgeContainer.Content = Badge;
        IconsContainer.Children.Add(BadgeContainer);

        iconsLayout.Children.Add(IconsContainer);
        header.Children.Add(iconsLayout);
        VisibleContainer.Children.Add(header);

        var tabsTopLine = new BoxView
        {
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 400
        };
        tabsTopLine.SetValue(BoxView.ColorProperty, FindResource("whiteThree"));
        VisibleContainer.Children.Add(tabsTopLine);

        Tabs = new VeltalixTabs();
        VisibleContainer.Children.Add(Tabs);

        var tabsBottomLine = new BoxView
        {
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 400
        };
        tabsBottomLine.SetValue(BoxView.ColorProperty, FindResource("whiteThree"));
        VisibleContainer.Children.Add(tabsBottomLine);

        EnergyTypesList = new CollectionView
        {
            HeightRequest = 72,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            IsVisible = true,
            ItemTemplate = fuelTypeTemplate,
            MinimumHeightRequest = 72,
            SelectionMode = SelectionMode.None,
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            {
                ItemSpacing = 13,
                SnapPointsAlignment = SnapPointsAlignment.Start,
                SnapPointsType = SnapPointsType.MandatorySingle
            }
        };
        EnergyTypesList.SetValue(VisualElement.BackgroundColorProperty, FindResource("duckEggBlue"));
        EnergyTypesList.SetBinding(ItemsView.ItemsSourceProperty, "EnergyTypes");
        VisibleContainer.Children.Add(EnergyTypesList);

        var energyTypesBottomLine = new BoxView
        {
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 400
        };
        energyTypesBottomLine.SetValue(BoxView.ColorProperty, FindResource("whiteThree"));
        VisibleContainer.Children.Add(energyTypesBottomLine);

        ServiceStationListContainer = new MR.Gestures.AbsoluteLayout
        {
            Padding = new Thickness(0, 8, 0, 0),
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        ServiceStationListContainer.SetValue(VisualElement.BackgroundColorProperty, FindResource("whiteTwo"));
        ServiceStationListContainer.SetBinding(VisualElement.IsVisibleProperty, "IsServiceStationListVisible");
        ServiceStationListContainer.Tapped += HandleServiceStationsListContainerTapped;

        ServiceStationList = new ListView
        {
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SelectionMode = ListViewSelectionMode.None,
            SeparatorVisibility = SeparatorVisibility.None,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };
        AbsoluteLayout.SetLayoutBounds(ServiceStationList, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(ServiceStationList, AbsoluteLayoutFlags.All);
        ServiceStationList.SetValue(ListView.ItemTemplateProperty, serviceStationSelector);
        ServiceStationList.SetBinding(ListView.ItemsSourceProperty, "ServiceStations");
        ServiceStationList.Scrolled += HandleServiceStationListScrolled;
        ServiceStationListContainer.Children.Add(ServiceStationList);
        VisibleContainer.Children.Add(ServiceStationListContainer);

        EmptyResultInfo = new StackLayout
        {
            Margin = new Thickness(0, 38, 0, 0),
            Padding = new Thickness(0),
            Spacing = 0
        };
        EmptyResultInfo.SetBinding(VisualElement.IsVisibleProperty, "IsServiceStationsEmptyInfoVisible");

        EmptyResultInfoTitle = new Label
        {
            FontSize = 20,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(45, 0),
            WidthRequest = 270
        };
        EmptyResultInfoTitle.SetValue(VisualElement.StyleProperty, FindResource("MontTitle1"));
        EmptyResultInfo.Children.Add(EmptyResultInfoTitle);

        EmptyResultInfoText = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            LineHeight = 1.2,
            Margin = new Thickness(0, 12, 0, 0),
            WidthRequest = 270
        };
        EmptyResultInfoText.SetValue(Label.FontFamilyProperty, FindResource("MontserratRegular"));
        EmptyResultInfoText.SetValue(Label.TextColorProperty, FindResource("darkSlateBlue"));
        EmptyResultInfo.Children.Add(EmptyResultInfoText);

        EmptyResultInfoClose = new Label
        {
            FontSize = 14,
            HeightRequest = 24,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 10, 0, 0),
            TextDecorations = TextDecorations.Underline,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            WidthRequest = 270
        };
        EmptyResultInfoClose.SetValue(Label.FontFamilyProperty, FindResource("MontserratBold"));
        EmptyResultInfoClose.SetValue(Label.TextColorProperty, FindResource("dodgerBlue"));
        var emptyResultInfoCloseTap = new TapGestureRecognizer();
        emptyResultInfoCloseTap.Tapped += HandleCloseEmptyResultInfoTapped;
        EmptyResultInfoClose.GestureRecognizers.Add(emptyResultInfoCloseTap);
        EmptyResultInfo.Children.Add(EmptyResultInfoClose);

        VisibleContainer.Children.Add(EmptyResultInfo);

        Content = VisibleContainer;
    }
}
