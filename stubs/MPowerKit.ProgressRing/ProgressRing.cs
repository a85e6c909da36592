// Stands in for MPowerKit.ProgressRing.ProgressRing: a GraphicsView that draws a ring, filled
// clockwise from the top to Progress (0..1) in Color, Thickness wide, with StrokeLineCap ends,
// over the view's BackgroundColor. Smooth and IsIndeterminate are kept.
namespace MPowerKit.ProgressRing;

public class ProgressRing : GraphicsView
{
    public static readonly BindableProperty ProgressProperty =
        BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressRing), 0.0, propertyChanged: Redraw);

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(ProgressRing), Colors.Black, propertyChanged: Redraw);

    public static readonly BindableProperty ThicknessProperty =
        BindableProperty.Create(nameof(Thickness), typeof(float), typeof(ProgressRing), 4f, propertyChanged: Redraw);

    public static readonly BindableProperty StrokeLineCapProperty =
        BindableProperty.Create(nameof(StrokeLineCap), typeof(LineCap), typeof(ProgressRing), LineCap.Butt, propertyChanged: Redraw);

    public static readonly BindableProperty SmoothProperty =
        BindableProperty.Create(nameof(Smooth), typeof(bool), typeof(ProgressRing), false);

    public static readonly BindableProperty IsIndeterminateProperty =
        BindableProperty.Create(nameof(IsIndeterminate), typeof(bool), typeof(ProgressRing), false, propertyChanged: Redraw);

    public ProgressRing()
    {
        Drawable = new RingDrawable(this);
    }

    public double Progress
    {
        get => (double)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public float Thickness
    {
        get => (float)GetValue(ThicknessProperty);
        set => SetValue(ThicknessProperty, value);
    }

    public LineCap StrokeLineCap
    {
        get => (LineCap)GetValue(StrokeLineCapProperty);
        set => SetValue(StrokeLineCapProperty, value);
    }

    public bool Smooth
    {
        get => (bool)GetValue(SmoothProperty);
        set => SetValue(SmoothProperty, value);
    }

    public bool IsIndeterminate
    {
        get => (bool)GetValue(IsIndeterminateProperty);
        set => SetValue(IsIndeterminateProperty, value);
    }

    static void Redraw(BindableObject bindable, object oldValue, object newValue) => ((ProgressRing)bindable).Invalidate();

    sealed class RingDrawable(ProgressRing ring) : IDrawable
    {
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            // An indeterminate ring is drawn as a still quarter arc from the top, with no motion,
            // whereas the library's indeterminate ring spins.
            var progress = ring.IsIndeterminate ? 0.25 : Math.Clamp(ring.Progress, 0, 1);
            if (progress <= 0)
            {
                return;
            }

            var inset = ring.Thickness / 2;
            var bounds = dirtyRect.Inflate(-inset, -inset);
            canvas.StrokeColor = ring.Color;
            canvas.StrokeSize = ring.Thickness;
            canvas.StrokeLineCap = ring.StrokeLineCap;
            if (progress >= 1)
            {
                canvas.DrawEllipse(bounds);
                return;
            }

            canvas.DrawArc(bounds, 90, 90 - (float)(progress * 360), true, false);
        }
    }
}
