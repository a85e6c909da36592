// Stands in for GeolocatorPlugin.CrossGeolocator and IGeolocator (package GeolocatorPlugin). Whether
// the device has location services and whether they are switched on is told by whoever plays the
// device: a host setting or a test sets GeolocationAvailable and GeolocationEnabled (both true until
// set).
namespace GeolocatorPlugin;

public static class CrossGeolocator
{
    public static IGeolocator Current { get; } = new DeviceGeolocator();

    /// <summary>Whether the device has location services.</summary>
    public static bool GeolocationAvailable { get; set; } = true;

    /// <summary>Whether the device's location services are switched on.</summary>
    public static bool GeolocationEnabled { get; set; } = true;

    private sealed class DeviceGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable => GeolocationAvailable;

        public bool IsGeolocationEnabled => GeolocationEnabled;
    }
}

public interface IGeolocator
{
    bool IsGeolocationAvailable { get; }

    bool IsGeolocationEnabled { get; }
}
