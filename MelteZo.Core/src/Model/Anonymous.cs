/*
 * Holds the preferences of a signed-out utilizer as an immutable value. These are the fuel-type
 * orderings for the map and for directions, the search distance, the location flags, the last
 * known location, and the tip, disclosure and disclaimer flags. Nothing is changed in place: each
 * With method copies every property into a new Anonymous, replaces only the values it takes, and
 * returns the copy as a Utilizer. Customer carries the same eight preferences, so both types
 * answer the same With calls.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;

namespace MelteZo.Model;

/// <summary>
/// The signed-out utilizer: only the device's own search, location and tip preferences.
/// </summary>
public readonly struct Anonymous : Utilizer
{
    public string DirectionFuelTypeOrderId { get; }
    public int? ServiceStationDistanceKm { get; }
    public string FuelTypeOrderId { get; }
    public bool DidDenyLocation { get; }
    public bool DidSeeServiceStationTip { get; }
    public Location LastKnownLocation { get; }
    public bool DidSeeDisclosure { get; }
    public bool DidAskNotToSeeDisclaimer { get; }

    /// <summary>
    /// Newtonsoft.Json builds the struct through this constructor and matches each parameter to a
    /// JSON property by name, so renaming a parameter stops that property from being read back.
    /// </summary>
    [JsonConstructor]
    public Anonymous(string directionFuelTypeOrderId, int? serviceStationDistanceKm, string fuelTypeOrderId,
        bool didDenyLocation, bool didSeeServiceStationTip, Location lastKnownLocation, bool didSeeDisclosure,
        bool didAskNotToSeeDisclaimer)
    {
        DirectionFuelTypeOrderId = directionFuelTypeOrderId;
        ServiceStationDistanceKm = serviceStationDistanceKm;
        FuelTypeOrderId = fuelTypeOrderId;
        DidDenyLocation = didDenyLocation;
        DidSeeServiceStationTip = didSeeServiceStationTip;
        LastKnownLocation = lastKnownLocation;
        DidSeeDisclosure = didSeeDisclosure;
        DidAskNotToSeeDisclaimer = didAskNotToSeeDisclaimer;
    }

    /// <summary>
    /// Both location flags are set together and the other six values are carried over unchanged.
    /// Returning the struct as Utilizer boxes the copy.
    /// </summary>
    public Utilizer WithLocationSettings(bool didDenyLocation, bool didSeeDisclosure) =>
        new Anonymous(DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, didDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, didSeeDisclosure, DidAskNotToSeeDisclaimer);

    public Utilizer WithDidSeeServiceStationTip(bool didSeeServiceStationTip) =>
        new Anonymous(DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            didSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, DidAskNotToSeeDisclaimer);

    public Utilizer WithLastKnownLocation(Location lastKnownLocation) =>
        new Anonymous(DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, lastKnownLocation, DidSeeDisclosure, DidAskNotToSeeDisclaimer);

    /// <summary>
    /// The int argument goes into the nullable ServiceStationDistanceKm, so after this call the
    /// distance is never null. The distance and the fuel ordering are replaced in one copy.
    /// </summary>
    public Utilizer WithFilterRelatedPreferences(int serviceStationDistanceKm, string fuelTypeOrderId) =>
        new Anonymous(DirectionFuelTypeOrderId, serviceStationDistanceKm, fuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, DidAskNotToSeeDisclaimer);

    public Utilizer WithDirectionFilterRelatedPreferences(string directionFuelTypeOrderId) =>
        new Anonymous(directionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, DidAskNotToSeeDisclaimer);

    public Utilizer WithDisclaimerRelatedPreferences(bool didAskNotToSeeDisclaimer) =>
        new Anonymous(DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, didAskNotToSeeDisclaimer);
}
