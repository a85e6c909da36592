// Stands in for MR.Gestures.TapEventArgs: the touches of a tap, their number and centre, and
// Handled.
namespace MR.Gestures;

public class TapEventArgs : EventArgs
{
    public TapEventArgs(params Point[] touches)
    {
        Touches = touches.Select(location => new Touch(location)).ToArray();
        if (touches.Length > 0)
        {
            Center = new Point(touches.Average(touch => touch.X), touches.Average(touch => touch.Y));
        }
    }

    public Touch[] Touches { get; }

    public int NumberOfTouches => Touches.Length;

    public Point Center { get; }

    public bool Handled { get; set; }
}
