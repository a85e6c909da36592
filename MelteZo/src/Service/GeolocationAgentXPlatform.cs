/*
 * Reports and requests location permission through MAUI permissions and the geolocator plugin.
 * MAUI statuses are converted to the app's ServicePermissionStatus by enum name, and any exception
 * in that path falls back to a default GeolocationStatus or the previously read status.
 * RequestWhenInUsePermission reads the current status first, then overwrites only its when-in-use
 * part with the outcome of a request made on the main thread. GetDidUserDenyPermissionPermanently
 * combines a denial flag stored on the current utilizer with the platform's rationale hint.
 */
using System;
using System.Threading.Tasks;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using MelteZo.Store;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using GeolocatorPlugin;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace MelteZo.Service
{
    public class GeolocationAgentXPlatform : GeolocationAgent
    {
        public GeolocationAgentXPlatform(MelteZoStore melteZoStore)
        {
            MelteZoStore = melteZoStore;
        }

        private MelteZoStore MelteZoStore { get; }

        public async Task<GeolocationStatus> GetGeolocationStatus()
        {
            var geolocationStatus = new GeolocationStatus();

            try
            {
                var locationPermissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                // Enum.Parse on the name requires ServicePermissionStatus to have a member for
                // each MAUI status name; an unknown name throws and the catch leaves the default
                // status.
                var geolocationServicePermissionStatus = (ServicePermissionStatus) Enum.Parse(typeof (ServicePermissionStatus), locationPermissionStatus.ToString());

                // The always slot is reported as Denied in every case without querying the
                // platform.
                var alwaysPermissionStatus = (ServicePermissionStatus) Enum.Parse(typeof(ServicePermissionStatus), PermissionStatus.Denied.ToString());

                // Queries the same when-in-use permission as above, so the general and when-in-use
                // fields carry the same status.
                var whenInUsePermissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                var whenInUseServicePermissionStatus = (ServicePermissionStatus) Enum.Parse(typeof (ServicePermissionStatus), whenInUsePermissionStatus.ToString());

                geolocationStatus = new GeolocationStatus(CrossGeolocator.Current.IsGeolocationAvailable,
                                                          CrossGeolocator.Current.IsGeolocationEnabled,
                                                          geolocationServicePermissionStatus,
                                                          alwaysPermissionStatus,
                                                          whenInUseServicePermissionStatus);
            }
            catch (Exception)
            {
            }

            return geolocationStatus;
        }

        public Task<bool> GetShouldShowPermissionRationale() =>
            Task.FromResult(Permissions.ShouldShowRationale<LocationWhenInUse>());

        public async Task<GeolocationStatus> RequestWhenInUsePermission()
        {
            var status = await GetGeolocationStatus();

            try
            {
                // MAUI permission requests must run on the main thread; the status captured by the
                // lambda is updated inside it.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ServicePermissionStatus permissionStatus;

                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        var grantStatus = await RequestAsync_Fixed<Permissions.LocationWhenInUse>();
                        permissionStatus = (ServicePermissionStatus)Enum.Parse(typeof(ServicePermissionStatus), grantStatus.ToString());
                    }
                    else
                    {
                        var grantStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                        permissionStatus = (ServicePermissionStatus)Enum.Parse(typeof(ServicePermissionStatus), grantStatus.ToString());
                    }

                    status = status.WithWhenInUsePermission(permissionStatus);
                });
            }
            catch (Exception)
            {
            }

            return status;
        }

        public async Task<bool> GetDidUserDenyPermissionPermanently()
        {
            var utilizer = MelteZoStore.State?.ProfileState?.CurrentUtilizer;

            if (utilizer is null)
                return false;

            var didUserDenyPermissionPermanently = false;

            // On iOS only the stored denial flag counts; elsewhere a stored denial counts as
            // permanent only when the platform no longer offers to show a rationale.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                didUserDenyPermissionPermanently = utilizer.DidDenyLocation;
            else
            {
                var shouldShowPermissionRationale = await GetShouldShowPermissionRationale();

                if (utilizer.DidDenyLocation && !shouldShowPermissionRationale)
                    didUserDenyPermissionPermanently = true;
                else
                    didUserDenyPermissionPermanently = false;
            }

            return didUserDenyPermissionPermanently;
        }

        private static async Task<PermissionStatus> RequestAsync_Fixed<TPermission>() where TPermission : BasePermission, new()
        {
            // Non-iOS platforms and iOS before 14 simply await the normal request.
            if (DeviceInfo.Platform != DevicePlatform.iOS || DeviceInfo.Version.Major < 14)
                return await Permissions.RequestAsync<TPermission>();

            // On iOS 14 and later the request is started without awaiting, and the status is
            // polled once per second, returning the first value other than Unknown.
            Permissions.RequestAsync<TPermission>();

            while (true)
            {
                PermissionStatus requestStatus = await Permissions.CheckStatusAsync<TPermission>();

                if (requestStatus != PermissionStatus.Unknown)
                    return requestStatus;
                    
                await Task.Delay(1000);
            }
        }
    }
}
