/*
 * Describes one charging installation by its own id and its external id, and lists its charging
 * points so they can be filtered by type.
 */
namespace MelteZo.Model;

/// <summary>
/// The charging equipment of a service station and its connectors.
/// </summary>
public readonly struct ChargingStation
{
    public string Id { get; }
    public string ExternalId { get; }
    public IEnumerable<ChargingPoint> ChargingPoints { get; }

    public ChargingStation(string id, string externalId, IEnumerable<ChargingPoint> chargingPoints)
    {
        Id = id;
        ExternalId = externalId;
        ChargingPoints = chargingPoints;
    }

    /// <summary>
    /// Both checks scan ChargingPoints again on every call and return false when it is empty. A
    /// station matches as soon as any single point has the id.
    /// </summary>
    public bool HasChargingType(string chargingTypeId) =>
        ChargingPoints.Any(x => x.ChargingType.Id == chargingTypeId);

    public bool HasConnectorType(string connectorTypeId) =>
        ChargingPoints.Any(x => x.ConnectorType.Id == connectorTypeId);
}
