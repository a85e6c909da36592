using MelteZo.Model.Core;

namespace MelteZo.Model.Extension
{
    public static class GeographicBoundsExtensions
    {
        private const double WorldSizeAtZoomZero = 256;
        private const double MaxZoomLevel = 21;

        /// <summary>
        /// The highest zoom level at which the bounds fit in a map of the given size (Web
        /// Mercator, the world 256 pixels wide at zoom 0).
        /// </summary>
        public static double GetZoomLevel(this GeographicBounds bounds, double mapWidth, double mapHeight)
        {
            var latitudeFraction = (MercatorY(bounds.NorthEast.Latitude) - MercatorY(bounds.SouthWest.Latitude)) / Math.PI;
            var longitudeDifference = bounds.NorthEast.Longitude - bounds.SouthWest.Longitude;
            var longitudeFraction = (longitudeDifference < 0 ? longitudeDifference + 360 : longitudeDifference) / 360;

            var latitudeZoom = Math.Log2(mapHeight / WorldSizeAtZoomZero / latitudeFraction);
            var longitudeZoom = Math.Log2(mapWidth / WorldSizeAtZoomZero / longitudeFraction);

            return Math.Min(Math.Min(latitudeZoom, longitudeZoom), MaxZoomLevel);
        }

        private static double MercatorY(double latitude)
        {
            var sinLatitude = Math.Sin(latitude * Math.PI / 180);
            return Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / 2;
        }
    }
}
