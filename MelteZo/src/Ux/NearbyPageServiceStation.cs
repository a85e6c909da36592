/*
 * Builds in code the visual tree for one service station row: a fixed-height grid with an icon on
 * the left, a name and a description stacked to its right, and a colored strip along the bottom.
 * Image and text come from bindings to the Icon, Name and MultiplicityDescription properties of
 * whatever BindingContext the grid receives. Colors and text styles come from dynamic resources
 * looked up by key, so they follow later changes to those resources. Each call builds a new grid,
 * so no element is shared between rows.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MelteZo.Model.Core;

namespace MelteZo.Ux
{
    public partial class NearbyPageServiceStation : StackLayout, LocalizableElement
    {
        private sealed partial class ServiceStationItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The columns are an 8-unit gap, 37 units for the icon, another 8-unit gap, and
                // the rest for text. With a height of 66 and no row spacing, the 0.4/0.4/0.2 star
                // rows come to about 26.4, 26.4 and 13.2 units.
                Grid grid = new Grid
                {
                    ColumnSpacing = 0.0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(8.0, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(37.0, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(8.0, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    HeightRequest = 66.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0.0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) },
                    },
                    RowSpacing = 0.0,
                    WidthRequest = 149.0
                };
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "white");

                Image icon = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 42.0,
                    WidthRequest = 32.0
                };
                // The icon sits in column 1 and spans rows 0 and 1, the top 80 percent of the
                // cell, so it stays clear of the bottom strip.
                Grid.SetColumn(icon, 1);
                Grid.SetRow(icon, 0);
                Grid.SetRowSpan(icon, 2);
                // Until a BindingContext with an Icon property reaches the grid, the image stays
                // empty.
                icon.SetBinding(Image.SourceProperty, "Icon");
                grid.Children.Add(icon);

                Label nameLabel = new Label
                {
                    FontSize = 13.0,
                    Margin = new Thickness(0.0, 5.0, 0.0, 0.0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The name and description share the star-sized column 3, in rows 0 and 1.
                Grid.SetColumn(nameLabel, 3);
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "MontTitle1");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetDynamicResource(Label.TextColorProperty, "warmGrey");
                grid.Children.Add(nameLabel);

                Label descriptionLabel = new Label
                {
                    FontSize = 12.0,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(descriptionLabel, 3);
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "MontTitle2");
                descriptionLabel.SetBinding(Label.TextProperty, "MultiplicityDescription");
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "warmGrey");
                grid.Children.Add(descriptionLabel);

                // With no border, shadow or corner radius, the frame shows only its background
                // color.
                Frame divider = new Frame
                {
                    BorderColor = Colors.Transparent,
                    CornerRadius = 0f,
                    HasShadow = false
                };
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "whiteTwo");
                Grid.SetColumn(divider, 0);
                // Spanning all four columns of row 2 makes the strip run the full width of the
                // row.
                Grid.SetColumnSpan(divider, 4);
                Grid.SetRow(divider, 2);
                grid.Children.Add(divider);

                return grid;
            }
        }
    }
}
