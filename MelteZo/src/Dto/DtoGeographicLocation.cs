/*
 * Latitude and longitude in the lat and lng form the JSON uses, passed unchanged through the
 * GeographicLocation getters.
 */
using MelteZo.Model.Core;
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoGeographicLocation : GeographicLocation
    {
        [JsonConstructor]
        public DtoGeographicLocation()
        {
        }

        public double lat { get; set; }

        public double lng { get; set; }

        public double Latitude => lat;

        public double Longitude => lng;
    }
}
