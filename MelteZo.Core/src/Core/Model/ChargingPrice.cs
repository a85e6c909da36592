/*
 * Immutable snapshot of the prices for one charging type: optional energy, parking and fixed
 * prices, the days and hours when the parking price applies, and the time the data was updated.
 * The constructor sets every value once.
 */
namespace MelteZo.Core.Model;

public readonly struct ChargingPrice
{
    public MelteZo.Model.ChargingType ChargingType { get; }
    /// <summary>
    /// Each price is nullable, so a component may be absent and must be checked before its
    /// Denomination is read.
    /// </summary>
    public MelteZo.Model.Price? EnergyPrice { get; }
    public MelteZo.Model.Price? ParkingPrice { get; }
    public MelteZo.Model.Price? FixedPrice { get; }
    public MelteZo.Model.PriceComponentValidity? ParkingPriceValidity { get; }
    /// <summary>
    /// Filled from the constructor's updateDateTime parameter.
    /// </summary>
    public DateTime UpdateDate { get; }

    public ChargingPrice(MelteZo.Model.ChargingType chargingType, MelteZo.Model.Price? energyPrice, MelteZo.Model.Price? parkingPrice,
        MelteZo.Model.Price? fixedPrice, MelteZo.Model.PriceComponentValidity? parkingPriceValidity, DateTime updateDateTime)
    {
        ChargingType = chargingType;
        EnergyPrice = energyPrice;
        ParkingPrice = parkingPrice;
        FixedPrice = fixedPrice;
        ParkingPriceValidity = parkingPriceValidity;
        UpdateDate = updateDateTime;
    }
}
