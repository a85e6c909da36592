namespace MelteZo.Model;

public enum CallResult
{
	/// <summary>
	/// Unknown is the zero value, so a default or unset result reads as Unknown, never Ok.
	/// </summary>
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
	Gone
}
