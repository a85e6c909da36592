// Stands in for Maui.GoogleMaps.Distance (package Maui.GoogleMaps): a length kept in metres.
namespace Maui.GoogleMaps;

public readonly struct Distance
{
    public Distance(double meters)
    {
        Meters = meters;
    }

    public double Meters { get; }

    public static Distance FromMeters(double meters) => new Distance(meters);

    public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
}
