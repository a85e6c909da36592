// Stands in for Android.Gms.Maps of the Google Play services maps binding: the native map view,
// which hands its one map object to every ready callback at once.
using Android.Content;
using Android.Views;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; }
        public bool MapToolbarEnabled { get; set; } = true;
    }

    public class GoogleMap : Java.Lang.Object
    {
        internal GoogleMap()
        {
        }

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }
    }

    public class MapView : View
    {
        readonly GoogleMap map = new GoogleMap();

        public MapView(Context? context)
            : base(context)
        {
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            callback.OnMapReady(map);
        }
    }
}
