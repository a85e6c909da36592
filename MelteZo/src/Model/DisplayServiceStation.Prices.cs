using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public partial class DisplayServiceStation
{
	/// <summary>
	/// Null when the station has no coordinates.
	/// </summary>
	public Location GetLocation() =>
		Latitude != null && Longitude != null ? new Location(Latitude.Value, Longitude.Value) : null;

	/// <summary>
	/// The lower of the served and self prices of the fuel type, among those updated within the
	/// last obsoletePricePastDays days; decimal.MaxValue when there is none, so the station sorts
	/// last.
	/// </summary>
	public decimal GetFuelComparablePrice(string fuelTypeId, int obsoletePricePastDays)
	{
		var oldestValidUpdate = DateTime.Now.AddDays(-obsoletePricePastDays);

		return new[] { GetFuelPrice(ServedPrices, fuelTypeId), GetFuelPrice(SelfPrices, fuelTypeId) }
			.Where(price => price != null && price.UpdateDate >= oldestValidUpdate)
			.Select(price => price.Price)
			.DefaultIfEmpty(decimal.MaxValue)
			.Min();
	}

	/// <summary>
	/// The energy price of the charging type ("*" takes the lowest of all); decimal.MaxValue when
	/// there is none, so the station sorts last.
	/// </summary>
	public decimal GetEvComparablePrice(string chargingTypeId, int obsoletePricePastDays)
	{
		var chargingPrices = chargingTypeId switch
		{
			"standard" => new[] { ChargingPrices?.StandardChargingPrice },
			"fast" => new[] { ChargingPrices?.FastChargingPrice },
			"ultraFast" => new[] { ChargingPrices?.UltraFastChargingPrice },
			_ => new[] { ChargingPrices?.StandardChargingPrice, ChargingPrices?.FastChargingPrice, ChargingPrices?.UltraFastChargingPrice }
		};

		return chargingPrices
			.Where(price => price != null)
			.Select(price => price.Price)
			.DefaultIfEmpty(decimal.MaxValue)
			.Min();
	}

	private static bool HasParkingPrice(DisplayChargingPrice chargingPrice) => chargingPrice?.ParkingPrice != null;

	private static bool HasFixedPrice(DisplayChargingPrice chargingPrice) => chargingPrice?.FixedPrice != null;

	private static DisplayFuelPrice GetFuelPrice(DisplayFuelPrices fuelPrices, string fuelTypeId) => fuelTypeId switch
	{
		"gasoline" => fuelPrices?.GasolinePrice,
		"diesel" => fuelPrices?.DieselPrice,
		"gpl" => fuelPrices?.GplPrice,
		"methane" => fuelPrices?.MethanePrice,
		_ => null
	};
}
