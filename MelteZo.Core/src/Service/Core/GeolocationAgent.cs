/*
 * Reads and requests location permission state. It also reports whether a rationale should be
 * shown and whether the denial is permanent.
 */
using System;
using System.Threading.Tasks;

namespace MelteZo.Service.Core;

public interface GeolocationAgent
{
    Task<GeolocationStatus> GetGeolocationStatus();

    Task<GeolocationStatus> RequestWhenInUsePermission();

    Task<Boolean> GetShouldShowPermissionRationale();

	Task<bool> GetDidUserDenyPermissionPermanently();
}
