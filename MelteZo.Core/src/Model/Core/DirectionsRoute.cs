/*
 * One candidate route, with its bounding box, legs, overview path and summary text.
 */
using System.Collections.Generic;

namespace MelteZo.Model.Core;

public interface DirectionsRoute
{
    GeographicBounds Bounds { get; }

    string Copyrights { get; }

    /// <summary>
    /// This is an IList, so legs can be reached by index.
    /// </summary>
    IList<DirectionsLeg> Legs { get; }

    DirectionsPolyline OverviewPolyline { get; }

    string Summary { get; }
}
