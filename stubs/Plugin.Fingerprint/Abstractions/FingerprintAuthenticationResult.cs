// Stands in for Plugin.Fingerprint.Abstractions.FingerprintAuthenticationResult (package Plugin.Fingerprint).
namespace Plugin.Fingerprint.Abstractions;

public class FingerprintAuthenticationResult
{
    public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

    public FingerprintAuthenticationResultStatus Status { get; init; }

    public string ErrorMessage { get; init; }
}
