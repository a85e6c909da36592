/*
 * Outcome codes returned by the providers, with Unknown as the zero and default value.
 */
namespace MelteZo.Model;

public enum CallResult
{
	Unknown,
	Ok,
	ServerError,
	Unauthorized,
	NoConnection,
	ServerUnreachable,
	Expired,
	Conflict,
	Forbidden,
	NotFound,
	BadRequest,
	Gone,

	// The same results under the names the screens use.
	Success = Ok,
	Successful = Ok,
	SUCCESS = Ok,
	Neutral = Unknown,
	MissingResponseOrSuccessValue = Unknown,
	Error = ServerError,
	ERROR = ServerError,
	GenericError = ServerError,
	ServerOverloaded = ServerError,
	FuelCardTransactionsLoadingError = ServerError,
	NoInternet = NoConnection,
	NO_NETWORK = NoConnection,
	ServerNotReachable = ServerUnreachable,
	NOT_REACHABLE = ServerUnreachable,
	INVALID_CREDENTIALS = Unauthorized,
	USER_NOT_FOUND = NotFound,
	CardNotFound = NotFound,
	FuelCardNotAssociated = NotFound,
	EMAIL_ALREADY_USED = Conflict,
	COUPON_EXPIRED = Expired
}
