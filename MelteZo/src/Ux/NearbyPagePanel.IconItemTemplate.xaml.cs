/*
 * Supplies a shared data template that shows each bound item's Icon as a 40x40 image, centered in
 * a fixed 70x70 white frame with rounded corners.
 */
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
}

public partial class NearbyPagePanel //Icon item template
{
    /// <summary>
    /// Created once and shared by all users; the factory lambda runs again for each item it
    /// renders.
    /// </summary>
    internal static DataTemplate IconItemTemplate { get; } = new(() =>
    {
        var icon = new Image
        {
            HeightRequest = 40,
            WidthRequest = 40,
            VerticalOptions = LayoutOptions.Center
        };
        // The path is resolved against each item's binding context, so items need an Icon
        // property.
        icon.SetBinding(Image.SourceProperty, "Icon");

        return new Frame
        {
            BackgroundColor = Colors.White,
            HorizontalOptions = LayoutOptions.Start,
            HeightRequest = 70,
            WidthRequest = 70,
            Padding = new Thickness(16),
            CornerRadius = 10,
            HasShadow = false,
            Content = icon
        };
    });
}
