/*
 * One step within a leg: distance, duration, start and end points, instruction markup, maneuver
 * and its own encoded polyline. Each getter passes the same object on, typed for DirectionsStep.
 */
using MelteZo.Model.Core;
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoStep : DirectionsStep
    {
        [JsonConstructor]
        public DtoStep()
        {
        }

        public required DtoDistance distance { get; set; }

        public required DtoDuration duration { get; set; }

        public required DtoGeographicLocation start_location { get; set; }

        public required DtoGeographicLocation end_location { get; set; }

        public required string html_instructions { get; set; }

        public required string maneuver { get; set; }

        public required DtoPolyline polyline { get; set; }

        public DirectionsDistance Distance => distance;

        public DirectionsDuration Duration => duration;

        public GeographicLocation StartLocation => start_location;

        public GeographicLocation EndLocation => end_location;

        public string HtmlInstructions => html_instructions;

        public string Maneuver => maneuver;

        /// <summary>
        /// Returns the DtoPolyline itself, so its decoded Locations stay cached across reads of
        /// this step.
        /// </summary>
        public DirectionsPolyline Polyline => polyline;
    }
}
