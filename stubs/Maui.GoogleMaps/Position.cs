// Stands in for Maui.GoogleMaps.Position (package Maui.GoogleMaps): a latitude/longitude pair.
namespace Maui.GoogleMaps;

public readonly struct Position
{
    public Position(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }

    public double Longitude { get; }
}
