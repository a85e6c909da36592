using Maui.GoogleMaps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

namespace MelteZo.Extension
{
    public static class LocationExtensions
    {
        private const double EarthRadiusKm = 6371.0088;

        /// <summary>
        /// Decodes a polyline in Google's encoded polyline format: each coordinate is a zig-zag
        /// encoded delta from the previous one, in 1e-5 degrees, written as 5-bit chunks plus 63.
        /// </summary>
        public static IEnumerable<Location> DecodePolyline(this string encodedPolyline)
        {
            var index = 0;
            var latitude = 0;
            var longitude = 0;

            while (index < encodedPolyline.Length)
            {
                latitude += DecodeNextValue(encodedPolyline, ref index);
                longitude += DecodeNextValue(encodedPolyline, ref index);

                yield return new Location(latitude / 1e5, longitude / 1e5);
            }
        }

        private static int DecodeNextValue(string encodedPolyline, ref int index)
        {
            var result = 0;
            var shift = 0;
            int chunk;

            do
            {
                chunk = encodedPolyline[index++] - 63;
                result |= (chunk & 0x1f) << shift;
                shift += 5;
            } while (chunk >= 0x20);

            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }

        /// <summary>
        /// The point reached from this location going distanceKm along the great circle that
        /// starts at bearingDeg (0 north, 90 east).
        /// </summary>
        public static Location GetTarget(this Location location, double bearingDeg, double distanceKm)
        {
            var angularDistance = distanceKm / EarthRadiusKm;
            var bearing = DegreesToRadians(bearingDeg);
            var latitude = DegreesToRadians(location.Latitude);
            var longitude = DegreesToRadians(location.Longitude);

            var targetLatitude = Math.Asin(Math.Sin(latitude) * Math.Cos(angularDistance) +
                                           Math.Cos(latitude) * Math.Sin(angularDistance) * Math.Cos(bearing));
            var targetLongitude = longitude + Math.Atan2(Math.Sin(bearing) * Math.Sin(angularDistance) * Math.Cos(latitude),
                Math.Cos(angularDistance) - Math.Sin(latitude) * Math.Sin(targetLatitude));

            return new Location(RadiansToDegrees(targetLatitude), RadiansToDegrees(targetLongitude));
        }

        /// <summary>
        /// Web Mercator pixel coordinates of this location on a map drawn at the given zoom level,
        /// where the whole world is 256 pixels wide at zoom 0.
        /// </summary>
        public static Point ToPixel(this Location location, double zoomLevel)
        {
            var worldSize = 256 * Math.Pow(2, zoomLevel);
            var sinLatitude = Math.Sin(DegreesToRadians(location.Latitude));

            var x = (location.Longitude + 180) / 360 * worldSize;
            var y = (0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI)) * worldSize;

            return new Point(x, y);
        }

        public static Location ToLocation(this Position position) =>
            new(position.Latitude, position.Longitude);

        private static double DegreesToRadians(double degrees) => degrees * Math.PI / 180;

        private static double RadiansToDegrees(double radians) => radians * 180 / Math.PI;
    }
}
