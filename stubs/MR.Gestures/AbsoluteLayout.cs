// Stands in for MR.Gestures.AbsoluteLayout: a MAUI AbsoluteLayout with the Tapped, Panning and
// Panned gesture events. Nothing recognises gestures here; RaiseTapped, RaisePanning and
// RaisePanned deliver them as a finger would.
namespace MR.Gestures;

public class AbsoluteLayout : Microsoft.Maui.Controls.AbsoluteLayout
{
    public event EventHandler<TapEventArgs>? Tapped;

    public event EventHandler<PanEventArgs>? Panning;

    public event EventHandler<PanEventArgs>? Panned;

    public void RaiseTapped(TapEventArgs e) => Tapped?.Invoke(this, e);

    public void RaisePanning(PanEventArgs e) => Panning?.Invoke(this, e);

    public void RaisePanned(PanEventArgs e) => Panned?.Invoke(this, e);
}
