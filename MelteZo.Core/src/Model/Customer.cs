/*
 * Holds a signed-in utilizer as an immutable value: account identity, the chosen card id, the
 * biometric sign-in answers, and the same eight device preferences as Anonymous. Every change goes
 * through a With method that builds a fresh Customer. The Utilizer-facing methods route through
 * WithAnonymousData, which copies the account fields and replaces all seven preference values it
 * takes at once. WithDisclaimerRelatedPreferences is the exception and calls the full constructor,
 * because WithAnonymousData always keeps the current disclaimer flag.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;

namespace MelteZo.Model;

/// <summary>
/// The signed-in utilizer: the account, its favourite card, its biometric sign-in choice and the
/// same device preferences an anonymous utilizer has.
/// </summary>
public readonly struct Customer : Utilizer
{
    public string Id { get; }
    public string Email { get; }
    public string FirstName { get; }
    public string LastName { get; }
    public string? CurrentCardId { get; }
    /// <summary>
    /// Null until the customer is asked; DeniesUseOfBiometricLogin true means "don't ask again".
    /// </summary>
    public bool? ShouldUseBiometricLogin { get; }
    public bool? DeniesUseOfBiometricLogin { get; }
    public string DirectionFuelTypeOrderId { get; }
    public int? ServiceStationDistanceKm { get; }
    public string FuelTypeOrderId { get; }
    public bool DidDenyLocation { get; }
    public bool DidSeeServiceStationTip { get; }
    public Location LastKnownLocation { get; }
    public bool DidSeeDisclosure { get; }
    public bool DidAskNotToSeeDisclaimer { get; }

    /// <summary>
    /// Builds a fresh account with no card, unanswered biometric choices, no fuel orderings, no
    /// distance, no location and every flag false. The sign-up call uses it with the names the user
    /// typed.
    /// </summary>
    public Customer(string id, string email, string firstName, string lastName)
        : this(id, email, firstName, lastName, null, null, null, null, null, null, false, false, null, false, false)
    {
    }

    [JsonConstructor]
    public Customer(string id, string email, string firstName, string lastName, string? currentCardId,
        bool? shouldUseBiometricLogin, bool? deniesUseOfBiometricLogin, string directionFuelTypeOrderId,
        int? serviceStationDistanceKm, string fuelTypeOrderId, bool didDenyLocation, bool didSeeServiceStationTip,
        Location lastKnownLocation, bool didSeeDisclosure, bool didAskNotToSeeDisclaimer)
    {
        Id = id;
        Email = email;
        FirstName = firstName;
        LastName = lastName;
        CurrentCardId = currentCardId;
        ShouldUseBiometricLogin = shouldUseBiometricLogin;
        DeniesUseOfBiometricLogin = deniesUseOfBiometricLogin;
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
    /// Replaces every preference except DidAskNotToSeeDisclaimer in one step, so a signed-out
    /// utilizer's choices can be carried over to the account. The account, card and biometric
    /// fields are always kept.
    /// </summary>
    public Customer WithAnonymousData(int? serviceStationDistanceKm, bool didDenyLocation, bool didSeeServiceStationTip,
        Location lastKnownLocation, string fuelTypeOrderId, string directionFuelTypeOrderId, bool didSeeDisclosure) =>
        new(Id, Email, FirstName, LastName, CurrentCardId, ShouldUseBiometricLogin, DeniesUseOfBiometricLogin,
            directionFuelTypeOrderId, serviceStationDistanceKm, fuelTypeOrderId, didDenyLocation,
            didSeeServiceStationTip, lastKnownLocation, didSeeDisclosure, DidAskNotToSeeDisclaimer);

    /// <summary>
    /// The first argument is a plain bool, so once this is called ShouldUseBiometricLogin is no
    /// longer null. The deny answer can still be set back to null.
    /// </summary>
    public Customer WithBiometricConfiguration(bool shouldUseBiometricLogin, bool? deniesUseOfBiometricLogin) =>
        new(Id, Email, FirstName, LastName, CurrentCardId, shouldUseBiometricLogin, deniesUseOfBiometricLogin,
            DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, DidAskNotToSeeDisclaimer);

    /// <summary>
    /// Passing null clears the favourite card.
    /// </summary>
    public Customer WithCurrentCardId(string? currentCardId) =>
        new(Id, Email, FirstName, LastName, currentCardId, ShouldUseBiometricLogin, DeniesUseOfBiometricLogin,
            DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, DidAskNotToSeeDisclaimer);

    /// <summary>
    /// This and the Utilizer methods below pass the current values for everything except their own
    /// arguments. A new preference field therefore has to be added to WithAnonymousData and to each
    /// of these calls.
    /// </summary>
    public Utilizer WithLocationSettings(bool didDenyLocation, bool didSeeDisclosure) =>
        WithAnonymousData(ServiceStationDistanceKm, didDenyLocation, DidSeeServiceStationTip, LastKnownLocation,
            FuelTypeOrderId, DirectionFuelTypeOrderId, didSeeDisclosure);

    public Utilizer WithDidSeeServiceStationTip(bool didSeeServiceStationTip) =>
        WithAnonymousData(ServiceStationDistanceKm, DidDenyLocation, didSeeServiceStationTip, LastKnownLocation,
            FuelTypeOrderId, DirectionFuelTypeOrderId, DidSeeDisclosure);

    public Utilizer WithLastKnownLocation(Location lastKnownLocation) =>
        WithAnonymousData(ServiceStationDistanceKm, DidDenyLocation, DidSeeServiceStationTip, lastKnownLocation,
            FuelTypeOrderId, DirectionFuelTypeOrderId, DidSeeDisclosure);

    public Utilizer WithFilterRelatedPreferences(int serviceStationDistanceKm, string fuelTypeOrderId) =>
        WithAnonymousData(serviceStationDistanceKm, DidDenyLocation, DidSeeServiceStationTip, LastKnownLocation,
            fuelTypeOrderId, DirectionFuelTypeOrderId, DidSeeDisclosure);

    public Utilizer WithDirectionFilterRelatedPreferences(string directionFuelTypeOrderId) =>
        WithAnonymousData(ServiceStationDistanceKm, DidDenyLocation, DidSeeServiceStationTip, LastKnownLocation,
            FuelTypeOrderId, directionFuelTypeOrderId, DidSeeDisclosure);

    /// <summary>
    /// Built directly because WithAnonymousData has no disclaimer parameter.
    /// </summary>
    public Utilizer WithDisclaimerRelatedPreferences(bool didAskNotToSeeDisclaimer) =>
        new Customer(Id, Email, FirstName, LastName, CurrentCardId, ShouldUseBiometricLogin, DeniesUseOfBiometricLogin,
            DirectionFuelTypeOrderId, ServiceStationDistanceKm, FuelTypeOrderId, DidDenyLocation,
            DidSeeServiceStationTip, LastKnownLocation, DidSeeDisclosure, didAskNotToSeeDisclaimer);
}
