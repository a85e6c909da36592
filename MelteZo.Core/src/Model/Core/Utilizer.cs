/*
 * The user's stored preferences and flags, read through getters only. Changes go through With
 * methods, and each one returns a Utilizer. Since there are no setters, callers should go on with
 * the value that is returned.
 */
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model.Core;

public interface Utilizer
{
	public string DirectionFuelTypeOrderId { get; }

	/// <summary>
	/// This is nullable, but WithFilterRelatedPreferences takes an int, so that method can never
	/// set it back to null.
	/// </summary>
	public int? ServiceStationDistanceKm { get; }

	public string FuelTypeOrderId { get; }

	public bool DidDenyLocation { get; }

	public bool DidSeeServiceStationTip { get; }

	public Location LastKnownLocation { get; }

	public bool DidSeeDisclosure { get; }

	public bool DidAskNotToSeeDisclaimer { get; }

	/// <summary>
	/// Both location flags are set together in one call.
	/// </summary>
	public Utilizer WithLocationSettings(bool didDenyLocation, bool didSeeDisclosure);

	public Utilizer WithDidSeeServiceStationTip(bool didSeeServiceStationTip);

	public Utilizer WithLastKnownLocation(Location lastKnownLocation);

	/// <summary>
	/// The distance and the fuel type are set together in one call.
	/// </summary>
	public Utilizer WithFilterRelatedPreferences(int serviceStationDistanceKm, string fuelTypeOrderId);

	public Utilizer WithDirectionFilterRelatedPreferences(string directionFuelTypeOrderId);

	public Utilizer WithDisclaimerRelatedPreferences(bool didAskNotToSeeDisclaimer);
}
