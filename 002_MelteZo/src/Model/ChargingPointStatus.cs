namespace MelteZo.Model;

public enum ChargingPointStatus
{
	/// <summary>
	/// Occupied is the zero value, so an unset status reads as Occupied.
	/// </summary>
	Occupied,
	Available,
	Maintenance
}
