// Stands in for Maui.GoogleMaps.MapSpan (package Maui.GoogleMaps): a map region given by its
// centre and radius; the radius it is made with is the one it gives back.
namespace Maui.GoogleMaps;

public sealed class MapSpan
{
    MapSpan(Position center, Distance radius)
    {
        Center = center;
        Radius = radius;
    }

    public Position Center { get; }

    public Distance Radius { get; }

    public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
}
