// Stands in for PanCardView.Controls.CircleBorder: a round Border whose width and height are
// Size.
using Microsoft.Maui.Controls.Shapes;

namespace PanCardView.Controls;

public class CircleBorder : Border
{
    public static readonly BindableProperty SizeProperty =
        BindableProperty.Create(nameof(Size), typeof(double), typeof(CircleBorder), -1.0,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var border = (CircleBorder)bindable;
                border.WidthRequest = (double)newValue;
                border.HeightRequest = (double)newValue;
            });

    public CircleBorder()
    {
        StrokeShape = new Ellipse();
    }

    public double Size
    {
        get => (double)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }
}
