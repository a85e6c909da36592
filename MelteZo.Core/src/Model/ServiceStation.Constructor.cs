/*
 * Builds a ServiceStation by copying the scalar details as given and turning the price and
 * charging sequences into immutable arrays.
 */
using System.Collections.Immutable;
using MelteZo.Model.Core;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly partial struct ServiceStation
{
    public ServiceStation(string id, string name, Location? location, Address address, double distance,
        string fuelBrand, IEnumerable<FuelPrice> servedFuelPrices, IEnumerable<FuelPrice> selfFuelPrices,
        IEnumerable<ChargingStation>? chargingStations, bool hasCarWash, bool hasHvo)
    {
        Id = id;
        Name = name;
        Location = location;
        Address = address;
        Distance = distance;
        FuelBrand = fuelBrand;
        // ToImmutableArray enumerates each sequence once, so later changes to the source are not
        // seen. A null price sequence throws, while null charging stations stay null rather than
        // becoming empty.
        ServedFuelPrices = servedFuelPrices.ToImmutableArray();
        SelfFuelPrices = selfFuelPrices.ToImmutableArray();
        ChargingStations = chargingStations?.ToImmutableArray();
        HasCarWash = hasCarWash;
        HasHvo = hasHvo;
    }
}
