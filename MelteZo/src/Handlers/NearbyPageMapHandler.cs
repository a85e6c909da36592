/*
 * Android handler for the nearby page map that replaces the base mapping for
 * IsUserLocationEnabled. Whenever that property is mapped, it waits for the native Google map,
 * sets the my-location layer from the property and keeps zoom controls off. The ready callback
 * turns zoom controls off again after running its action.
 */
using System;
using Android.Gms.Maps;
using MelteZo.Ux;
using Maui.GoogleMaps;
using Maui.GoogleMaps.Handlers;
using Maui.GoogleMaps.Platforms.Android;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace MelteZo.Handlers
{
    public class NearbyPageMapHandler : MapHandler
    {
        protected override MapView CreatePlatformView()
        {
            return base.CreatePlatformView();
        }

        public NearbyPageMapHandler() : base(MapMapper, ElementCommandMapper)
        {
            // ModifyMapping swaps the mapper entry so that this handler's static method runs in
            // place of the base one. The previous action passed in is not invoked.
            ViewMapper.ModifyMapping(nameof(NearbyPageMap.IsUserLocationEnabled), (NearbyPageMapHandler handler, NearbyPageMap virtualView, Action<IElementHandler, IElement> action) =>
            {
                UpdateIsUserLocationEnabled(handler, virtualView, action);
            });
        }

        public static new void UpdateIsUserLocationEnabled(NearbyPageMapHandler nearbyPageMapHandler, NearbyPageMap nearbyPageMap, Action<IElementHandler, IElement> action)
        {
            var nativeMap = nearbyPageMapHandler.PlatformView;
            // Before the platform view exists, PlatformView is null and the update is skipped.
            nativeMap?.GetMapAsync(new NearbyPageMapReadyCallback(map =>
            {
                map.MyLocationEnabled = nearbyPageMap.IsUserLocationEnabled;
                map.UiSettings.ZoomControlsEnabled = false;
            }));
        }

        class NearbyPageMapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
        {
            readonly Action<GoogleMap> _onMapReadyAction;
            public NearbyPageMapReadyCallback(Action<GoogleMap> onMapReadyAction)
            {
                _onMapReadyAction = onMapReadyAction;
            }

            public void OnMapReady(GoogleMap googleMap)
            {
                _onMapReadyAction?.Invoke(googleMap);
                googleMap.UiSettings.ZoomControlsEnabled = false;
            }
        }
    }
}
