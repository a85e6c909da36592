/*
 * A geocoded waypoint, with its lookup status, place id and place types.
 */
using System.Collections.Generic;

namespace MelteZo.Model.Core;

public interface DirectionsWaypoint
{
    string GeocoderStatus { get; }

    string PlaceId { get; }

    IEnumerable<string> Types { get; }
}
