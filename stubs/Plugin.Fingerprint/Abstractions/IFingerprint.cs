// Stands in for Plugin.Fingerprint.Abstractions.IFingerprint (package Plugin.Fingerprint).
namespace Plugin.Fingerprint.Abstractions;

public interface IFingerprint
{
    Task<AuthenticationType> GetAuthenticationTypeAsync();

    Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication);

    /// <summary>
    /// The plugin's AuthenticateAsync also takes an optional cancellation token; this one takes
    /// none.
    /// </summary>
    Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
}
