namespace MelteZo.Model;

public enum FuelCardStatus
{
	/// <summary>
	/// Unknown is the zero value, which any unset or default status takes.
	/// </summary>
	Unknown,
	Active,
	Suspended,
	Blocked,
	Shipping,
	InProduction,
	Produced,
	PendingAuthorization
}
