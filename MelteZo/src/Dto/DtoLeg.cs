/*
 * One leg of a route: its distance, duration, start and end addresses and locations, and its
 * steps. Each concrete Dto child is returned through a DirectionsLeg getter typed as the matching
 * base type.
 */
using MelteZo.Model.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public class DtoLeg : DirectionsLeg
    {
        [JsonConstructor]
        public DtoLeg()
        {
        }

        public required DtoDistance distance { get; set; }

        public required DtoDuration duration { get; set; }

        public required string end_address { get; set; }

        public required DtoGeographicLocation end_location { get; set; }

        public required string start_address { get; set; }

        public required DtoGeographicLocation start_location { get; set; }

        public required List<DtoStep> steps { get; set; }

        public DirectionsDistance Distance => distance;

        public DirectionsDuration Duration => duration;

        public string StartAddress => start_address;

        public GeographicLocation StartLocation => start_location;

        public string EndAddress => end_address;

        public GeographicLocation EndLocation => end_location;

        /// <summary>
        /// A List&lt;DtoStep&gt; converts to IEnumerable&lt;DirectionsStep&gt; by covariance, so
        /// callers see the same list, not a copy, and later edits to steps show through.
        /// </summary>
        public IEnumerable<DirectionsStep> Steps => steps;
    }
}
