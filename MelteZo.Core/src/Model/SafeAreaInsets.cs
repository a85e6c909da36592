namespace MelteZo.Model;

/// <summary>
/// Space the device reserves at the screen edges (notch, home indicator).
/// </summary>
public readonly struct SafeAreaInsets
{
    public double Top { get; }
    public double Bottom { get; }

    public SafeAreaInsets(double uniform)
    {
        Top = uniform;
        Bottom = uniform;
    }
}
