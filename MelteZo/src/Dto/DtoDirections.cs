/*
 * Top-level directions response. Newtonsoft fills the snake_case properties, and the Directions
 * members read them back through PascalCase getters that expose the lists as sequences of
 * waypoints and routes.
 */
using MelteZo.Model.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public class DtoDirections : Directions
    {
        [JsonConstructor]
        public DtoDirections()
        {
        }

        public required List<DtoGeocodedWaypoint> geocoded_waypoints { get; set; }

        public required List<DtoRoute> routes { get; set; }

        public required string status { get; set; }

        /// <summary>
        /// Each DtoGeocodedWaypoint is a DirectionsWaypoint, so the list itself serves as the
        /// sequence without a copy.
        /// </summary>
        public IEnumerable<DirectionsWaypoint> GeocodedWaypoints => geocoded_waypoints;

        public IEnumerable<DirectionsRoute> Routes => routes;

        public string Status => status;
    }
}
