/*
 * Records a snapshot of device location support: whether geolocation exists and is switched on,
 * plus the status of the general, always and when-in-use location permissions. The value is
 * immutable, so an updated permission produces a new value.
 */
namespace MelteZo.Service.Core;

/// <summary>
/// Whether the device can locate itself and which location permissions the app holds.
/// </summary>
public readonly struct GeolocationStatus
{
    public bool IsGeolocationAvailable { get; }
    public bool IsGeolocationEnabled { get; }
    public ServicePermissionStatus LocationPermissionStatus { get; }
    public ServicePermissionStatus LocationAlwaysPermissionStatus { get; }
    public ServicePermissionStatus LocationWhenInUsePermissionStatus { get; }

    public GeolocationStatus(bool isGeolocationAvailable, bool isGeolocationEnabled,
        ServicePermissionStatus locationPermissionStatus, ServicePermissionStatus locationAlwaysPermissionStatus,
        ServicePermissionStatus locationWhenInUsePermissionStatus)
    {
        IsGeolocationAvailable = isGeolocationAvailable;
        IsGeolocationEnabled = isGeolocationEnabled;
        LocationPermissionStatus = locationPermissionStatus;
        LocationAlwaysPermissionStatus = locationAlwaysPermissionStatus;
        LocationWhenInUsePermissionStatus = locationWhenInUsePermissionStatus;
    }

    /// <summary>
    /// Only the when-in-use status is replaced. The other four values, including the general
    /// LocationPermissionStatus, are copied unchanged.
    /// </summary>
    public GeolocationStatus WithWhenInUsePermission(ServicePermissionStatus locationWhenInUsePermissionStatus) =>
        new(IsGeolocationAvailable, IsGeolocationEnabled, LocationPermissionStatus, LocationAlwaysPermissionStatus,
            locationWhenInUsePermissionStatus);
}
