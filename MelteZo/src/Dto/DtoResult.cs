/*
 * A place record made of address components, a geometry with a point and a viewport box, and
 * descriptive strings. Every class has an empty JSON constructor and public setters.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoAddressComponent
    {
        [JsonConstructor]
        public DtoAddressComponent()
        {
        }

        /// <summary>
        /// long_name is the only member here not marked required, so object initializers may leave
        /// it unset.
        /// </summary>
        public string long_name { get; set; }

        public required string short_name { get; set; }

        public required List<string> types { get; set; }
    }

    public class DtoLocation
    {
        [JsonConstructor]
        public DtoLocation()
        {
        }
        public double lat { get; set; }

        public double lng { get; set; }
    }

    /// <summary>
    /// DtoNortheast, DtoSouthwest and DtoLocation share the lat and lng shape. They are separate
    /// types and, unlike DtoGeographicLocation, do not map to GeographicLocation.
    /// </summary>
    public class DtoNortheast
    {
        [JsonConstructor]
        public DtoNortheast()
        {
        }

        public double lat { get; set; }

        public double lng { get; set; }
    }

    public class DtoSouthwest
    {
        [JsonConstructor]
        public DtoSouthwest()
        {
        }

        public double lat { get; set; }

        public double lng { get; set; }
    }

    /// <summary>
    /// Viewport box given by a northeast and a southwest corner. Both must be set in object
    /// initializers.
    /// </summary>
    public class DtoViewport
    {
        [JsonConstructor]
        public DtoViewport()
        {
        }

        public required DtoNortheast northeast { get; set; }

        public required DtoSouthwest southwest { get; set; }
    }

    /// <summary>
    /// Point location plus viewport box of the place. Both are required in object initializers.
    /// </summary>
    public class DtoGeometry
    {
        [JsonConstructor]
        public DtoGeometry()
        {
        }

        public required DtoLocation location { get; set; }

        public required DtoViewport viewport { get; set; }
    }

    public class DtoResult
    {
        [JsonConstructor]
        public DtoResult()
        {
        }

        public required List<DtoAddressComponent> address_components { get; set; }

        public required string adr_address { get; set; }

        public required string formatted_address { get; set; }

        public required DtoGeometry geometry { get; set; }

        public required string icon { get; set; }

        public required string id { get; set; }

        public required string name { get; set; }

        public required string place_id { get; set; }

        public required string reference { get; set; }

        public required string scope { get; set; }

        public required List<string> types { get; set; }

        public required string url { get; set; }

        /// <summary>
        /// Marking an int as required forces object initializers to set it even though zero is its
        /// default.
        /// </summary>
        public required int utc_offset { get; set; }

        public required string vicinity { get; set; }
    }
}
