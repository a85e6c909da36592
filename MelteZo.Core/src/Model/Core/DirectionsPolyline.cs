/*
 * A path given as a list of already-decoded MAUI Location points.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Collections.Generic;

namespace MelteZo.Model.Core;

public interface DirectionsPolyline
{
    public IList<Location> Locations { get; }
}
