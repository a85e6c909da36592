namespace MelteZo.Model;

public enum ChargingPointStatus
{
	/// <summary>
	/// Occupied is the zero value, so an unset status reads as Occupied.
	/// </summary>
	Occupied,
	Available,
	Maintenance,
	/// <summary>
	/// No connector of a group reports a known status.
	/// </summary>
	NONE,

	// The same statuses under the names the station views use.
	OCCUPIED = Occupied,
	BUSY = Occupied,
	AVAILABLE = Available,
	MAINTENANCE = Maintenance
}
