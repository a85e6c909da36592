// Stands in for one touch of an MR.Gestures tap: where the finger was, relative to the view.
namespace MR.Gestures;

public class Touch
{
    public Touch(Point location)
    {
        Location = location;
    }

    public Point Location { get; }
}
