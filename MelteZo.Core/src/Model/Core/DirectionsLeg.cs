/*
 * One leg of a route, between two addresses. It gives the leg's totals and the ordered steps that
 * make it up.
 */
using System.Collections.Generic;

namespace MelteZo.Model.Core;

public interface DirectionsLeg
{
    DirectionsDistance Distance { get; }

    DirectionsDuration Duration { get; }

    string EndAddress { get; }

    GeographicLocation EndLocation { get; }

    string StartAddress { get; }

    GeographicLocation StartLocation { get; }

    /// <summary>
    /// Each step carries its own distance, duration and polyline.
    /// </summary>
    IEnumerable<DirectionsStep> Steps { get; }
}
