/*
 * Geocoded waypoint from a directions response. Its snake_case properties receive the JSON, and
 * the PascalCase getters hand the same values to DirectionsWaypoint, with types exposed as a plain
 * sequence.
 */
using MelteZo.Model.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public class DtoGeocodedWaypoint : DirectionsWaypoint
    {
        [JsonConstructor]
        public DtoGeocodedWaypoint()
        {
        }

        public required string geocoder_status { get; set; }

        public required string place_id { get; set; }

        public required List<string> types { get; set; }

        public string GeocoderStatus => geocoder_status;
        public string PlaceId => place_id;
        public IEnumerable<string> Types => types;
    }
}
