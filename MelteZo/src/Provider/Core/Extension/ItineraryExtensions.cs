/*
 * Provides geometry helpers for a route. One finds the route point nearest a location; the other
 * filters route stations to a box around the route, widened by a margin in kilometres.
 */
using System.Threading;
using MelteZo.Model;
using MelteZo.Model.Core;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Provider.Core.Extension
{
    public static class ItineraryExtensions
    {
        private const double KmPerDegreeOfLatitude = 111.32;

        /// <summary>
        /// The itinerary point nearest to this location and its distance from it, in kilometres.
        /// </summary>
        public static (ItineraryLocation NearestLocation, double DistanceKm) GetDistanceToPolyline(this Location location,
            IList<ItineraryLocation> itineraryLocations)
        {
            // Measures the distance to each listed point, not to the segments between them, so the
            // result is the nearest vertex. On an empty list, MinBy over value tuples throws
            // InvalidOperationException.
            return itineraryLocations
                .Select(x => (x, location.CalculateDistance(x.GeographicLocation, DistanceUnits.Kilometers)))
                .MinBy(x => x.Item2);
        }

        /// <summary>
        /// Keeps the stations that lie inside the bounds widened on every side by marginKm.
        /// </summary>
        public static IEnumerable<RouteServiceStation> ClipToBounds(this IEnumerable<RouteServiceStation> serviceStations,
            GeographicBounds bounds, double marginKm, CancellationToken cancellationToken)
        {
            // A degree of latitude is about 111.32 km everywhere, but a degree of longitude
            // shrinks with the cosine of latitude, which is taken here at the box's middle. For
            // example, with a 5 km margin at a middle latitude of 60°, the cosine is 0.5, so the
            // latitude margin is about 0.045° and the longitude margin about 0.090°.
            var latitudeMargin = marginKm / KmPerDegreeOfLatitude;
            var middleLatitude = (bounds.NorthEast.Latitude + bounds.SouthWest.Latitude) / 2 * Math.PI / 180;
            var longitudeMargin = marginKm / (KmPerDegreeOfLatitude * Math.Cos(middleLatitude));

            // As an iterator, the method runs nothing and checks no cancellation until the result
            // is enumerated. After that, the token is checked before each station is tested.
            foreach (var serviceStation in serviceStations)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (serviceStation.Latitude >= bounds.SouthWest.Latitude - latitudeMargin &&
                    serviceStation.Latitude <= bounds.NorthEast.Latitude + latitudeMargin &&
                    serviceStation.Longitude >= bounds.SouthWest.Longitude - longitudeMargin &&
                    serviceStation.Longitude <= bounds.NorthEast.Longitude + longitudeMargin)
                {
                    yield return serviceStation;
                }
            }
        }
    }
}
