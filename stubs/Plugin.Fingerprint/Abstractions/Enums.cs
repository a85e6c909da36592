// Stands in for the enums of Plugin.Fingerprint.Abstractions (package Plugin.Fingerprint):
// AuthenticationType, FingerprintAvailability and FingerprintAuthenticationResultStatus.
namespace Plugin.Fingerprint.Abstractions;

public enum AuthenticationType
{
    None,
    Fingerprint,
    Face
}

public enum FingerprintAvailability
{
    Available,
    NoImplementation,
    NoApi,
    NoPermission,
    NoSensor,
    NoFingerprint,
    Unknown,
    Denied
}

/// <summary>
/// Same members in the same order as MelteZo.Service.Core.BiometricAuthenticationStatus: the app
/// maps one to the other by name and then by number.
/// </summary>
public enum FingerprintAuthenticationResultStatus
{
    Unknown,
    Succeeded,
    FallbackRequested,
    Failed,
    Canceled,
    TooManyAttempts,
    UnknownError,
    NotAvailable,
    Denied
}
