namespace MelteZo.Model;

/// <summary>
/// The latest availability the backend reports for one connector of a service station.
/// </summary>
public readonly struct ChargingPointAvailability
{
    public string ServiceStationId { get; }
    public string ConnectorId { get; }
    public int Status { get; }

    public ChargingPointAvailability(string serviceStationId, string connectorId, int status)
    {
        ServiceStationId = serviceStationId;
        ConnectorId = connectorId;
        Status = status;
    }
}
