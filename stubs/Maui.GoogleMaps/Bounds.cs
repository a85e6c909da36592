// Stands in for Maui.GoogleMaps.Bounds (package Maui.GoogleMaps): the south-west and north-east
// corners of a map area.
namespace Maui.GoogleMaps;

public sealed class Bounds
{
    public Bounds(Position southWest, Position northEast)
    {
        SouthWest = southWest;
        NorthEast = northEast;
    }

    public Position SouthWest { get; }

    public Position NorthEast { get; }

    internal Position Center => new Position((SouthWest.Latitude + NorthEast.Latitude) / 2, (SouthWest.Longitude + NorthEast.Longitude) / 2);
}
