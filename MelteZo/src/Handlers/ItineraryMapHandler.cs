/*
 * Android handler for the itinerary map that, once the native Google map is ready, shows zoom
 * controls and hides the map toolbar.
 */
using System;
using Android.Gms.Maps;
using Maui.GoogleMaps;
using Maui.GoogleMaps.Handlers;

namespace MelteZo.Handlers
{
	public class ItineraryMapHandler : MapHandler
	{
		protected override MapView CreatePlatformView()
		{
			var view = base.CreatePlatformView();

			view.GetMapAsync(new ItineraryMapReadyCallback(map =>
			{
				map.UiSettings.ZoomControlsEnabled = true;
				map.UiSettings.MapToolbarEnabled = false;
			}));

			return view;
		}

		/// <summary>
		/// Wraps a managed delegate in a Java object because GetMapAsync needs an
		/// IOnMapReadyCallback implementation.
		/// </summary>
		class ItineraryMapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
		{
			readonly Action<GoogleMap> _onMapReadyAction;
			public ItineraryMapReadyCallback(Action<GoogleMap> onMapReadyAction)
			{
				_onMapReadyAction = onMapReadyAction;
			}

			public void OnMapReady(GoogleMap googleMap)
			{
				_onMapReadyAction?.Invoke(googleMap);
			}
		}
	}
}
