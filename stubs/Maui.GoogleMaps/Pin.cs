// Stands in for Maui.GoogleMaps.Pin, PinType, BitmapDescriptor and BitmapDescriptorFactory
// (package Maui.GoogleMaps): a map marker and its icon, named by its bundle resource. Pins compare
// by reference.
using Microsoft.Maui.Controls;

namespace Maui.GoogleMaps;

public enum PinType
{
    Generic,
    Place,
    SavedPin,
}

public class Pin : BindableObject
{
    public PinType Type { get; set; }

    public Position Position { get; set; }

    public string Label { get; set; } = string.Empty;

    public string Address { get; set; } = string.Empty;

    public BitmapDescriptor? Icon { get; set; }

    public int ZIndex { get; set; }

    public object? Tag { get; set; }
}

public sealed class BitmapDescriptor
{
    internal BitmapDescriptor(string bundleName)
    {
        BundleName = bundleName;
    }

    public string BundleName { get; }
}

public static class BitmapDescriptorFactory
{
    public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor(bundleName);
}
