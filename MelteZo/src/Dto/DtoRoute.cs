using MelteZo.Model.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public class DtoRoute : DirectionsRoute
    {
        private IList<DirectionsLeg> legsStorage = null;

        [JsonConstructor]
        public DtoRoute()
        {
        }

        public required DtoGeographicBounds bounds { get; set; }

        public required string copyrights { get; set; }

        public required List<DtoLeg> legs { get; set; }

        public required DtoPolyline overview_polyline { get; set; }

        public required string summary { get; set; }

        public GeographicBounds Bounds => bounds;

        public string Copyrights => copyrights;

        public string Summary => summary;

        public DirectionsPolyline OverviewPolyline => overview_polyline;

        /// <summary>
        /// IList&lt;T&gt; is not covariant, so List&lt;DtoLeg&gt; cannot be returned directly. The
        /// first read copies legs into a new List&lt;DirectionsLeg&gt; and caches it, and later
        /// changes to legs are not reflected.
        /// </summary>
        public IList<DirectionsLeg> Legs => legsStorage ?? (legsStorage = new List<DirectionsLeg>(legs));
    }
}
