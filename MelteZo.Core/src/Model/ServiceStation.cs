/*
 * Immutable service station: id and name, location and address, brand name, distance, car-wash and
 * HVO flags, served and self-service fuel prices, and optional charging stations. Filters query it
 * through HasConnectorType and HasChargingType; WithDistance and WithChargingStations return
 * copies that change one value.
 */
using System.Collections.Immutable;
using MelteZo.Model.Core;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly partial struct ServiceStation : Core.LocalizableEntity
{
    public string Id { get; }
    public string Name { get; }
    public Location Location { get; }
    public Address Address { get; }
    public string FuelBrand { get; } // FuelBrand name
    public double Distance { get; }
    public bool HasCarWash { get; }
    public bool HasHvo { get; }
    public ImmutableArray<FuelPrice> ServedFuelPrices { get; }
    public ImmutableArray<FuelPrice> SelfFuelPrices { get; }
    /// <summary>
    /// Nullable, so a station with no charging data answers false to both Has checks instead of
    /// throwing.
    /// </summary>
    public ImmutableArray<ChargingStation>? ChargingStations { get; }

    public bool HasConnectorType(string connectorTypeId)
    {
        if (ChargingStations.HasValue)
        {
            // True as soon as any charging station reports the connector; each ChargingStation
            // does the actual matching.
            return ChargingStations.Value.Any(x => x.HasConnectorType(connectorTypeId));
        }

        return false;
    }

    public bool HasChargingType(string chargingTypeId)
    {
        if (ChargingStations.HasValue)
        {
            return ChargingStations.Value.Any(x => x.HasChargingType(chargingTypeId));
        }

        return false;
    }


    /// <summary>
    /// The positional constructor takes distance before the brand name and the two flags last,
    /// unlike the property order; keep that order when adding fields.
    /// </summary>
    public ServiceStation WithDistance(double distance) =>
        new(Id, Name, Location, Address, distance, FuelBrand, ServedFuelPrices, SelfFuelPrices, ChargingStations,
            HasCarWash, HasHvo);

    public ServiceStation WithChargingStations(IEnumerable<ChargingStation> chargingStations) =>
        new(Id, Name, Location, Address, Distance, FuelBrand, ServedFuelPrices, SelfFuelPrices, chargingStations,
            HasCarWash, HasHvo);
}
