/*
 * Immutable snapshot of a visible map region and the trigger that produced it, able to check
 * whether another span's centre lies close enough to this one's.
 */
using Maui.GoogleMaps;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly struct MapUpdateContext
{
    public MapSpan VisibleRegion { get; }
    public MapUpdateTrigger Trigger { get; }
    public Location CenterLocation => new Location(VisibleRegion.Center.Latitude, VisibleRegion.Center.Longitude);

    public MapUpdateContext(MapSpan visibleRegion, MapUpdateTrigger trigger)
    {
        VisibleRegion = visibleRegion;
        Trigger = trigger;
    }

    public bool IsCompatibleMapSpan(MapSpan mapSpan, int toleranceM)
    {
        var actualMapSpanCenter = new Location(mapSpan.Center.Latitude, mapSpan.Center.Longitude);
        // The distance comes in kilometres and is scaled to metres, so 0.25 km becomes 250 m: that
        // passes a tolerance of 300, but not of 250, since the test is strictly less-than.
        var distanceBetweenActualAndNewCenterM = CenterLocation.CalculateDistance(actualMapSpanCenter, DistanceUnits.Kilometers) * 1000;

        return distanceBetweenActualAndNewCenterM < toleranceM;
    }
}
