/*
 * Builds the row layout for one station in the nearby-page search results, entirely in code rather
 * than markup. Create returns a new instance already attached to its view model and localization
 * context. CreateSearchResultItemTemplate returns a DataTemplate whose factory builds a fresh grid
 * for each result and binds its labels and action icon to properties of that item. Colors and
 * styles come through GetResource, which looks in this element's own resources before the
 * application's. A tap anywhere on a row goes to HandleStationSearchResultTapped.
 */
using DebounceThrottle;
using MelteZo.Model.Core;
using MelteZo.ViewModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using App = MelteZo.Device.App;

namespace MelteZo.Ux;

public partial class NearbyPageSearch : StackLayout, LocalizableElement
{
    /// <summary>
    /// Requested height of each result row, applied to the template's grid.
    /// </summary>
    public static readonly double SearchResultItemHeight = 55f;

    /// <summary>
    /// Returns a component that is already bound to the given view model and uses the
    /// "NearbyPageSearch" localization context.
    /// </summary>
    public static NearbyPageSearch Create(NearbyPageVm vm)
    {
        var component = new NearbyPageSearch();
        component.SetViewModel(vm);
        component.SetLocalizationContext("NearbyPageSearch");
        return component;
    }

    private object GetResource(string key)
    {
        // A key defined on this element takes precedence over an application-level key with the
        // same name.
        if (Resources.TryGetValue(key, out var value))
            return value;
        // With no current application this yields null; otherwise the ResourceDictionary indexer
        // throws KeyNotFoundException for a key found in neither dictionary.
        return Application.Current?.Resources[key];
    }

    private DataTemplate CreateSearchResultItemTemplate()
    {
        // The factory runs once per realized item, so each row gets its own grid, recognizer and
        // labels, and its bindings resolve against that item's binding context.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                BackgroundColor = (Color)GetResource("white"),
                ColumnSpacing = 0,
                HeightRequest = SearchResultItemHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                RowSpacing = 0
            };
            // Rows are 16 units of top padding, 40 of content, 15 of bottom padding and a 1-unit
            // divider row, 72 units in all.
            grid.RowDefinitions.Add(new RowDefinition(new GridLength(16)));
            grid.RowDefinitions.Add(new RowDefinition(new GridLength(40)));
            grid.RowDefinitions.Add(new RowDefinition(new GridLength(15)));
            grid.RowDefinitions.Add(new RowDefinition(new GridLength(1)));
            // Columns are a 14 gap, a 40 icon, a 14 gap, star-sized text, a 14 gap, a 16 action
            // icon and a 28 trailing gap; on a 360-wide row the text column gets 360 - 126 = 234.
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(14)));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(14)));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(14)));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(16)));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(28)));

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The recognizer sits on the grid itself, so a tap anywhere in the row is handled,
            // padding included.
            tap.Tapped += HandleStationSearchResultTapped;
            grid.GestureRecognizers.Add(tap);

            var stationIconFrame = new Frame
            {
                BorderColor = Colors.Transparent,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                Content = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 18,
                    Source = ImageSource.FromFile("fuel_station_icon.png"),
                    WidthRequest = 18
                }
            };
            Grid.SetColumn(stationIconFrame, 1);
            Grid.SetRow(stationIconFrame, 1);
            grid.Children.Add(stationIconFrame);

            var textStack = new StackLayout
            {
                Spacing = 2,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The text sits in the only star column, so long names and addresses get whatever
            // width remains and are cut with a trailing ellipsis.
            Grid.SetColumn(textStack, 3);
            Grid.SetRow(textStack, 1);

            var nameLabel = new Label
            {
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)GetResource("MontTitle2")
            };
            nameLabel.SetBinding(Label.TextProperty, "ActualName");
            textStack.Children.Add(nameLabel);

            var addressLabel = new Label
            {
                FontSize = 12,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)GetResource("MontText5")
            };
            addressLabel.SetBinding(Label.TextProperty, "Address");
            textStack.Children.Add(addressLabel);
            grid.Children.Add(textStack);

            var ctaIcon = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 16,
                WidthRequest = 16
            };
            // The station icon is a fixed file, but this icon comes from each item's CtaIcon
            // property.
            ctaIcon.SetBinding(Image.SourceProperty, "CtaIcon");
            var ctaFrame = new Frame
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
            Grid.SetColumn(ctaFrame, 5);
            Grid.SetRow(ctaFrame, 1);
            grid.Children.Add(ctaFrame);

            var divider = new BoxView
            {
                BackgroundColor = (Color)GetResource("whiteThree"),
                Margin = new Thickness(14, 0, 14, 0)
            };
            // The divider spans all seven columns in the 1-unit bottom row, and its 14-unit side
            // margins line it up with the outer gap columns.
            Grid.SetColumn(divider, 0);
            Grid.SetColumnSpan(divider, 7);
            Grid.SetRow(divider, 3);
            grid.Children.Add(divider);

            return grid;
        });
    }
}
