/*
 * Permission states. Unknown is zero and the default.
 */
namespace MelteZo.Service.Core;

public enum ServicePermissionStatus
{
    Unknown,
    Denied,
    Disabled,
    Granted,
    Restricted
}
