// Stands in for Maui.GoogleMaps.CameraUpdate, CameraUpdateFactory, CameraPosition, MapRegion,
// MapStyle and UiSettings (package Maui.GoogleMaps): where the map camera is asked to go, where it
// is, the corners it shows, the map's style and its gesture settings.
namespace Maui.GoogleMaps;

public sealed class CameraUpdate
{
    internal CameraUpdate(Position? position, Bounds? bounds)
    {
        Position = position;
        Bounds = bounds;
    }

    /// <summary>
    /// The new centre when the camera keeps its zoom.
    /// </summary>
    internal Position? Position { get; }

    /// <summary>
    /// The area to show whole.
    /// </summary>
    internal Bounds? Bounds { get; }
}

public static class CameraUpdateFactory
{
    public static CameraUpdate NewPosition(Position position) => new CameraUpdate(position, null);

    /// <summary>
    /// The padding is in screen pixels, which the stand-in does not lay out; the bounds alone set
    /// the region.
    /// </summary>
    public static CameraUpdate NewBounds(Bounds bounds, int padding) => new CameraUpdate(null, bounds);
}

public sealed class CameraPosition
{
    internal CameraPosition(Position target, double zoom)
    {
        Target = target;
        Zoom = zoom;
    }

    public Position Target { get; }

    public double Zoom { get; }
}

public sealed class MapRegion
{
    internal MapRegion(Position nearLeft, Position nearRight, Position farLeft, Position farRight)
    {
        NearLeft = nearLeft;
        NearRight = nearRight;
        FarLeft = farLeft;
        FarRight = farRight;
    }

    public Position NearLeft { get; }
    public Position NearRight { get; }
    public Position FarLeft { get; }
    public Position FarRight { get; }
}

public sealed class MapStyle
{
    MapStyle(string jsonStyle)
    {
        JsonStyle = jsonStyle;
    }

    public string JsonStyle { get; }

    public static MapStyle FromJson(string jsonStyle) => new MapStyle(jsonStyle);
}

public sealed class UiSettings
{
    public bool ScrollGesturesEnabled { get; set; } = true;
}
