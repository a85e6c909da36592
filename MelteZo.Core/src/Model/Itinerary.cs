/*
 * Immutable plan for a route: the places to visit, whether the route starts at the user's current
 * position, station filters (maximum distance, highway-only, range, fuel, charging and connector
 * type, brands), an EV flag and optional computed Directions. To change it, build a new instance
 * with WithDirections or WithFilters; each copies every value it does not replace.
 */
using System.Collections.Immutable;
using MelteZo.Model.Core;

namespace MelteZo.Model;

public readonly struct Itinerary
{
    public bool StartsFromCurrentUtilizerPosition { get; }
    public ImmutableArray<Place> Places { get; }
    public bool MustTakeOnlyHighwayStations { get; }
    public double? Range { get; }
    public int ServiceStationMaxDistanceKm { get; }
    public string FuelTypeId { get; }
    public string ChargingTypeId { get; }
    public string ConnectorTypeId { get; }
    public IEnumerable<string> FuelBrandIds { get; }
    public Directions? Directions { get; }
    public bool IsShowingEv { get; }

    public Itinerary(bool startsFromCurrentUtilizerPosition, IList<Place> places,
        int serviceStationMaxDistanceKm, bool mustTakeOnlyHighwayStations, double? range,
        string fuelTypeId, string chargingTypeId, string connectorTypeId,
        IEnumerable<string> fuelBrandIds, bool isEvItinerary)
    {
        StartsFromCurrentUtilizerPosition = startsFromCurrentUtilizerPosition;
        // Copies the places into an ImmutableArray, so later changes to the caller's list do not
        // affect this itinerary.
        Places = places.ToImmutableArray();
        ServiceStationMaxDistanceKm = serviceStationMaxDistanceKm;
        MustTakeOnlyHighwayStations = mustTakeOnlyHighwayStations;
        Range = range;
        FuelTypeId = fuelTypeId;
        ChargingTypeId = chargingTypeId;
        ConnectorTypeId = connectorTypeId;
        // This constructor always leaves Directions null; the longer overload sets it afterwards.
        Directions = null;
        // Stored as given, not copied, so a lazy sequence is enumerated again on every read and
        // later changes to a backing list stay visible.
        FuelBrandIds = fuelBrandIds;
        IsShowingEv = isEvItinerary;
    }

    /// <summary>
    /// Chains to the first constructor and then overwrites Directions; the isEvItinerary argument
    /// is what fills IsShowingEv.
    /// </summary>
    public Itinerary(bool startsFromCurrentUtilizerPosition, IList<Place> places,
        int serviceStationMaxDistanceKm, bool mustTakeOnlyHighwayStations, double? range,
        string fuelTypeId, string chargingTypeId, string connectoryTypeId,
        IEnumerable<string> fuelBrandIds, Directions? directions, bool isEvItinerary)
        : this(startsFromCurrentUtilizerPosition,
            places,
            serviceStationMaxDistanceKm,
            mustTakeOnlyHighwayStations,
            range,
            fuelTypeId,
            chargingTypeId,
            connectoryTypeId,
            fuelBrandIds,
            isEvItinerary)
    {
        Directions = directions;
    }

    /// <summary>
    /// Arguments follow the constructor's order, with serviceStationMaxDistanceKm before
    /// mustTakeOnlyHighwayStations, not the order of the properties.
    /// </summary>
    public Itinerary WithDirections(Directions directions) =>
        new(StartsFromCurrentUtilizerPosition,
            Places,
            ServiceStationMaxDistanceKm,
            MustTakeOnlyHighwayStations,
            Range,
            FuelTypeId,
            ChargingTypeId,
            ConnectorTypeId,
            FuelBrandIds,
            directions,
            IsShowingEv);

    /// <summary>
    /// Replaces only the distance limit and the type and brand filters; places, start flag, highway
    /// flag, range, directions and EV flag carry over.
    /// </summary>
    public Itinerary WithFilters(int serviceStationMaxDistanceKm, string fuelTypeId, string chargingTypeId, string connectorTypeId, IEnumerable<string> fuelBrandIds) =>
        new(StartsFromCurrentUtilizerPosition,
            Places,
            serviceStationMaxDistanceKm,
            MustTakeOnlyHighwayStations,
            Range,
            fuelTypeId,
            chargingTypeId,
            connectorTypeId,
            fuelBrandIds,
            Directions,
            IsShowingEv);
}
