/*
 * Immutable set of route search filters: an optional range, a highway-only flag, a selected radius
 * id, fuel, charging and connector type ids, and whether EV data is shown. Most fields share names
 * with members of Itinerary.
 */
namespace MelteZo.Model;

public readonly struct DirectionFilterConfiguration
{
    /// <summary>
    /// Nullable, so a configuration may carry no range at all.
    /// </summary>
    public double? Range { get; }
    public bool MustTakeOnlyHighwayStations { get; }
    public string RadiusId { get; }
    public string FuelTypeId { get; }
    public string ChargingTypeId { get; }
    public string ConnectorTypeId { get; }
    public bool IsShowingEv { get; }

    public DirectionFilterConfiguration(double? range, bool mustTakeOnlyHighwayStations, string radiusId, string fuelTypeId,
        string chargingTypeId, string connectorTypeId, bool isShowingEv)
    {
        Range = range;
        MustTakeOnlyHighwayStations = mustTakeOnlyHighwayStations;
        RadiusId = radiusId;
        FuelTypeId = fuelTypeId;
        ChargingTypeId = chargingTypeId;
        ConnectorTypeId = connectorTypeId;
        IsShowingEv = isShowingEv;
    }
}
