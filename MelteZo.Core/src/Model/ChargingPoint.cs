using MelteZo.Core.Model;

namespace MelteZo.Model;

/// <summary>
/// One connector of a charging station; the backend's availability number is kept as its status.
/// </summary>
public readonly struct ChargingPoint
{
    public string Id { get; }
    public string ServiceStationId { get; }
    public ConnectorType ConnectorType { get; }
    public ChargingType ChargingType { get; }
    public ConnectorChargingPrice? ChargingPrice { get; }
    public ChargingPointStatus Status { get; }

    public ChargingPoint(string id, string serviceStationId, ConnectorType connectorType, ChargingType chargingType,
        ConnectorChargingPrice? chargingPrice, int availability)
    {
        Id = id;
        ServiceStationId = serviceStationId;
        ConnectorType = connectorType;
        ChargingType = chargingType;
        ChargingPrice = chargingPrice;
        Status = (ChargingPointStatus)availability;
    }
}
