/*
 * Builds a fixed-height grid in code to act as a list row. A centered, tail-truncated label bound
 * to the item's "Text" fills the top row, and a thin inset separator line fills the bottom row.
 * Colors and the label style are looked up by key through FindStaticResource.
 */
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class NearbyPageSearch : StackLayout, LocalizableElement
{
    /// <summary>
    /// Builds one item of the search results list: the title on top and a separator line below it.
    /// </summary>
    private Grid CreateLoadingRow()
    {
        // Zero spacing keeps the separator flush against the text row.
        var itemGrid = new Grid
        {
            ColumnSpacing = 0,
            HeightRequest = SearchResultItemHeight,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 0, 0, 0),
            RowSpacing = 0
        };
        itemGrid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("white"));
        // The star row takes whatever height the 1-unit separator leaves, so a 60-unit row gives
        // the text 59.
        itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
        itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        var itemText = new Label
        {
            FontSize = 18,
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(itemText, 0);
        Grid.SetRow(itemText, 0);
        // Values set directly above, such as FontSize 18, take precedence over the same setters in
        // this style.
        itemText.SetValue(VisualElement.StyleProperty, FindStaticResource("MontTitle2"));
        // The path resolves against the row's BindingContext, which the label inherits from the
        // grid.
        itemText.SetBinding(Label.TextProperty, "Text");
        itemGrid.Children.Add(itemText);

        // The 14-unit side margins keep the line from touching the row edges.
        var separator = new BoxView
        {
            Margin = new Thickness(14, 0, 14, 0)
        };
        separator.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("whiteThree"));
        Grid.SetColumn(separator, 0);
        Grid.SetRow(separator, 1);
        itemGrid.Children.Add(separator);

        return itemGrid;
    }
}
