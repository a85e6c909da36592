/*
 * Builds, in code, the list cell that shows one nearby service station: its name, its distance,
 * its address, its list price for each fuel and its additional services.
 * LoadServiceStationItemTemplate puts the whole view tree together. It calls CreatePriceColumn
 * once per fuel and CreateSeparator twice, and every one of these fetches colours, fonts and
 * styles through LookupStaticResource. No data is copied into the views: each label and visibility
 * flag is bound by path, so it is resolved against the cell's BindingContext when an item is
 * attached.
 */
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

/// <summary>
/// Nearby page info panel on Service Stations pages.
/// </summary>
public partial class NearbyPagePanel : Frame, LocalizableElement
{
    /// <summary>
    /// Builds the cell of a nearby service station: name, distance, address,
    /// list prices per fuel and the additional services.
    /// </summary>
    private object LoadServiceStationItemTemplate()
    {
        // A new cell and view tree are built on every call, so no views or gesture recognizers are
        // shared between cells.
        var cell = new ViewCell();
        // Gives the cell its own name scope, so that the name registered below is looked up within
        // this cell and does not clash with the same name in other cells.
        var nameScope = new NameScope();
        NameScope.SetNameScope(cell, nameScope);

        var content = new StackLayout
        {
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            Spacing = 0
        };
        // The tap recognizer is on the outer layout, so a tap anywhere on the station's content
        // goes to HandleServiceStationTapped.
        var stationTap = new TapGestureRecognizer();
        stationTap.Tapped += HandleServiceStationTapped;
        content.GestureRecognizers.Add(stationTap);

        // The 30-unit side margins here match the 30-unit horizontal padding of the services
        // section below, so both blocks line up.
        var header = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(30, 0, 30, 10),
            Orientation = StackOrientation.Vertical,
            Spacing = 0
        };

        var titleRow = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 13, 0, 0),
            Orientation = StackOrientation.Horizontal,
            Spacing = 0
        };

        // The name expands from the start and cuts off with an ellipsis after one line, and it
        // keeps at least 250 units of width. The distance group on its right ends the row.
        var nameLabel = new Label
        {
            FontSize = 18,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            LineBreakMode = LineBreakMode.TailTruncation,
            Margin = new Thickness(0, 0, 10, 1),
            MaxLines = 1,
            MinimumWidthRequest = 250,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        nameLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("MontTitle2"));
        // Bindings are by path only, so "Name" and the later paths are resolved on the station
        // item used as BindingContext.
        nameLabel.SetBinding(Label.TextProperty, "Name");
        titleRow.Children.Add(nameLabel);

        var distanceRow = new StackLayout
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(10, 0, 0, 0),
            MinimumWidthRequest = 60,
            Orientation = StackOrientation.Horizontal,
            Spacing = 3,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };

        var distanceLabel = new Label
        {
            FontSize = 18,
            LineBreakMode = LineBreakMode.NoWrap,
            VerticalOptions = LayoutOptions.Center
        };
        distanceLabel.SetValue(Label.FontFamilyProperty, LookupStaticResource("MontserratSemiBold"));
        distanceLabel.SetValue(Label.TextColorProperty, LookupStaticResource("dodgerBlue"));
        // The bound text is the number with no unit; the unit label added next always shows the
        // fixed text "Km" beside it, 3 units apart.
        distanceLabel.SetBinding(Label.TextProperty, "FormattedDistanceNoUnit");
        distanceRow.Children.Add(distanceLabel);

        var distanceUnitLabel = new Label
        {
            FontSize = 14,
            LineBreakMode = LineBreakMode.NoWrap,
            Text = "Km",
            VerticalOptions = LayoutOptions.Center
        };
        distanceUnitLabel.SetValue(Label.FontFamilyProperty, LookupStaticResource("MontserratSemiBold"));
        distanceUnitLabel.SetValue(Label.TextColorProperty, LookupStaticResource("dodgerBlue"));
        distanceRow.Children.Add(distanceUnitLabel);

        titleRow.Children.Add(distanceRow);
        header.Children.Add(titleRow);

        var addressLabel = new Label
        {
            FontSize = 12,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            VerticalOptions = LayoutOptions.Center
        };
        addressLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("MontText5"));
        addressLabel.SetBinding(Label.TextProperty, "ComposedAddress");
        header.Children.Add(addressLabel);

        var pricesRow = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            Spacing = 23
        };
        // Hides the whole price row when the station has no list price. Each column inside it also
        // carries its own flag.
        pricesRow.SetBinding(VisualElement.IsVisibleProperty, "HasSomeListPrice");
        // Each call passes four paths for one fuel. For gasoline, the column is visible when
        // HasListGasolinePrice is true, and it shows ServedPrices.LocalizedGasolineName above
        // ListGasolinePrice followed by ListGasolinePriceUnit.
        pricesRow.Children.Add(CreatePriceColumn("HasListGasolinePrice", "ServedPrices.LocalizedGasolineName", "ListGasolinePrice", "ListGasolinePriceUnit"));
        pricesRow.Children.Add(CreatePriceColumn("HasListDieselPrice", "ServedPrices.LocalizedDieselName", "ListDieselPrice", "ListDieselPriceUnit"));
        pricesRow.Children.Add(CreatePriceColumn("HasListGplPrice", "ServedPrices.LocalizedGplName", "ListGplPrice", "ListGplPriceUnit"));
        pricesRow.Children.Add(CreatePriceColumn("HasListMethanePrice", "ServedPrices.LocalizedMethaneName", "ListMethanePrice", "ListMethanePriceUnit"));
        header.Children.Add(pricesRow);

        content.Children.Add(header);
        content.Children.Add(CreateSeparator());

        var servicesSection = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            Margin = new Thickness(0, 0, 0, 0),
            Padding = new Thickness(30, 0)
        };
        // The whole services block, with its grey background, is hidden when HasAdditionalServices
        // is false.
        servicesSection.SetBinding(VisualElement.IsVisibleProperty, "HasAdditionalServices");
        servicesSection.SetValue(VisualElement.BackgroundColorProperty, LookupStaticResource("whiteFour"));

        var otherServicesContainer = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            Spacing = 0,
            Padding = new Thickness(0, 10),
            Margin = new Thickness(0)
        };
        ((INameScope)nameScope).RegisterName("OtherServicesContainer", otherServicesContainer);
        // StyleId is filled in with the registered name only if nothing has set it yet, so an
        // existing value is kept.
        if (otherServicesContainer.StyleId == null)
        {
            otherServicesContainer.StyleId = "OtherServicesContainer";
        }

        var servicesColumn = new StackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Orientation = StackOrientation.Vertical,
            Spacing = 4,
            VerticalOptions = LayoutOptions.Center
        };

        var servicesTitleRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 8,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Margin = new Thickness(0, 0, 0, 5)
        };

        var servicesTitleLabel = new Label
        {
            FontSize = 14,
            LineBreakMode = LineBreakMode.NoWrap
        };
        servicesTitleLabel.SetValue(Label.FontFamilyProperty, LookupStaticResource("MontserratMedium"));
        servicesTitleLabel.SetValue(Label.TextColorProperty, LookupStaticResource("warmGrey"));
        servicesTitleLabel.SetBinding(Label.TextProperty, "OtherServicesLocalizedText");
        servicesTitleRow.Children.Add(servicesTitleLabel);

        var tooltipImage = new Image
        {
            Source = ImageSource.FromFile("icon_tooltip.png"),
            WidthRequest = 18,
            HeightRequest = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start
        };
        // This recognizer sits inside the content that already has the station tap, so the tooltip
        // icon has its own handler, OnTooltipTapped.
        var tooltipTap = new TapGestureRecognizer();
        tooltipTap.Tapped += OnTooltipTapped;
        tooltipImage.GestureRecognizers.Add(tooltipTap);
        servicesTitleRow.Children.Add(tooltipImage);

        servicesColumn.Children.Add(servicesTitleRow);

        var servicesList = new StackLayout
        {
            Margin = new Thickness(0, 0, 0, 10),
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 8
        };
        // BindableLayout creates one child per entry of AdditionalServices, each built by
        // LoadAdditionalServiceTemplate, and lays them out in a horizontal row 8 units apart.
        servicesList.SetBinding(BindableLayout.ItemsSourceProperty, "AdditionalServices");
        BindableLayout.SetItemTemplate(servicesList, new DataTemplate(LoadAdditionalServiceTemplate));
        servicesColumn.Children.Add(servicesList);

        otherServicesContainer.Children.Add(servicesColumn);
        servicesSection.Children.Add(otherServicesContainer);
        content.Children.Add(servicesSection);

        // A second separator closes the cell after the services block, so consecutive cells are
        // divided even when that block is hidden.
        content.Children.Add(CreateSeparator());

        cell.View = content;
        return cell;
    }

    /// <summary>
    /// Builds one fuel's price column from four binding paths: a boolean path that controls the
    /// column's visibility, the fuel name, the price, and the price unit.
    /// </summary>
    private StackLayout CreatePriceColumn(string visibilityPath, string fuelNamePath, string pricePath, string priceUnitPath)
    {
        var column = new StackLayout
        {
            Margin = new Thickness(0, 15, 0, 0),
            Orientation = StackOrientation.Vertical,
            Spacing = 0
        };
        column.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

        var fuelNameLabel = new Label
        {
            FontSize = 10,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        fuelNameLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("MontText8Bold"));
        fuelNameLabel.SetBinding(Label.TextProperty, fuelNamePath);
        column.Children.Add(fuelNameLabel);

        var priceRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 2
        };

        // The price label has no wrapping and a single line, so a long value is not split across
        // lines. The smaller unit label beside it is aligned to the bottom of the row.
        var priceLabel = new Label
        {
            FontSize = 15,
            LineBreakMode = LineBreakMode.NoWrap,
            MaxLines = 1
        };
        priceLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("MontText6Bold"));
        priceLabel.SetBinding(Label.TextProperty, pricePath);
        priceRow.Children.Add(priceLabel);

        var priceUnitLabel = new Label
        {
            FontSize = 11,
            LineBreakMode = LineBreakMode.NoWrap,
            MaxLines = 1,
            VerticalOptions = LayoutOptions.End
        };
        priceUnitLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("MontText8"));
        priceUnitLabel.SetBinding(Label.TextProperty, priceUnitPath);
        priceRow.Children.Add(priceUnitLabel);

        column.Children.Add(priceRow);
        return column;
    }

    /// <summary>
    /// Returns a new 1-unit-high horizontal rule. Its colour comes from the whiteThree resource
    /// through the Color property, while its background stays transparent.
    /// </summary>
    private BoxView CreateSeparator()
    {
        var separator = new BoxView
        {
            BackgroundColor = Colors.Transparent,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 0, 0, 0),
            MinimumHeightRequest = 1,
            VerticalOptions = LayoutOptions.EndAndExpand
        };
        separator.SetValue(BoxView.ColorProperty, LookupStaticResource("whiteThree"));
        return separator;
    }

    /// <summary>
    /// Resolves a resource key: first in this panel's own Resources, then in the application's
    /// resources. A resource defined on the panel therefore overrides an application-wide one with
    /// the same key.
    /// </summary>
    private object LookupStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        // The ResourceDictionary indexer throws KeyNotFoundException when the key is not in the
        // application's resources either, so every key used above must exist in one of the two
        // dictionaries.
        return Application.Current.Resources[key];
    }
}
