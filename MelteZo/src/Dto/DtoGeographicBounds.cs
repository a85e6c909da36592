/*
 * Bounding box given by two corner points. The getters return the DtoGeographicLocation objects
 * themselves, typed as GeographicLocation, so no conversion or copy happens.
 */
using MelteZo.Model.Core;
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoGeographicBounds : GeographicBounds
    {
        [JsonConstructor]
        public DtoGeographicBounds()
        {
        }

        public required DtoGeographicLocation northeast { get; set; }

        public required DtoGeographicLocation southwest { get; set; }

        public GeographicLocation NorthEast => northeast;

        public GeographicLocation SouthWest => southwest;
    }
}
