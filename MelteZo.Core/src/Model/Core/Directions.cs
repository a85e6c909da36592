/*
 * The root of a directions response. It holds the geocoded waypoints and the candidate routes.
 */
using System.Collections.Generic;

namespace MelteZo.Model.Core;

public interface Directions
{
    public IEnumerable<DirectionsWaypoint> GeocodedWaypoints { get; }

    public IEnumerable<DirectionsRoute> Routes { get; }

    /// <summary>
    /// Status is a plain string rather than a CallResult, so callers compare the text.
    /// </summary>
    public string Status { get; }
}
