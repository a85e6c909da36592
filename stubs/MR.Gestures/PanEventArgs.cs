// Stands in for MR.Gestures.PanEventArgs: the centre of the touches and how far they have moved
// since the pan began.
namespace MR.Gestures;

public class PanEventArgs : EventArgs
{
    public PanEventArgs(Point center, Point totalDistance)
    {
        Center = center;
        TotalDistance = totalDistance;
    }

    public Point Center { get; }

    public Point TotalDistance { get; }
}
