/*
 * Immutable energy and parking prices for one connector type, with the time they were updated;
 * unlike ChargingPrice it has no fixed price and no parking validity.
 */
namespace MelteZo.Core.Model;

public readonly struct ConnectorChargingPrice
{
    public MelteZo.Model.ConnectorType ConnectorType { get; }
    /// <summary>
    /// Both prices are nullable, so either may be absent.
    /// </summary>
    public MelteZo.Model.Price? EnergyPrice { get; }
    public MelteZo.Model.Price? ParkingPrice { get; }
    public DateTime UpdateDate { get; }

    public ConnectorChargingPrice(MelteZo.Model.ConnectorType connectorType, MelteZo.Model.Price? energyPrice, MelteZo.Model.Price? parkingPrice, DateTime updateDateTime)
    {
        ConnectorType = connectorType;
        EnergyPrice = energyPrice;
        ParkingPrice = parkingPrice;
        UpdateDate = updateDateTime;
    }
}
