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
	PendingAuthorization,
	Cancelled,
	Full,

	// The same states under the names the card views use; a card the backend reports inactive
	// waits for authorization.
	Inactive = PendingAuthorization,
	TemporallyBlocked = Suspended,
	InShipping = Shipping,
	PendingEmision = InProduction
}
