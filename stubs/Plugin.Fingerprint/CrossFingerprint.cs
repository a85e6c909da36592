// Stands in for Plugin.Fingerprint's CrossFingerprint (package Plugin.Fingerprint). The sensor is
// played by whoever plays the device: a host setting or a test sets Availability,
// SupportedAuthenticationType and AuthenticationOutcome; every AuthenticateAsync request is recorded
// in Requests.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint;

public static class CrossFingerprint
{
    private static readonly object Gate = new();
    private static readonly List<AuthenticationRequestConfiguration> RequestList = new();

    public static IFingerprint Current { get; } = new DeviceFingerprint();

    /// <summary>What the device reports to GetAvailabilityAsync; no sensor until the device says otherwise.</summary>
    public static FingerprintAvailability Availability { get; set; } = FingerprintAvailability.NoSensor;

    /// <summary>What the device reports to GetAuthenticationTypeAsync.</summary>
    public static AuthenticationType SupportedAuthenticationType { get; set; } = AuthenticationType.None;

    /// <summary>How the person at the sensor answers the next check; used only while Availability is Available.</summary>
    public static FingerprintAuthenticationResultStatus AuthenticationOutcome { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;

    /// <summary>The resolver of the activity the prompt is shown on (an Android Activity on the device).</summary>
    public static Func<object> CurrentActivityResolver { get; private set; }

    /// <summary>Every configuration AuthenticateAsync was asked with, oldest first.</summary>
    public static IReadOnlyList<AuthenticationRequestConfiguration> Requests
    {
        get
        {
            lock (Gate)
                return RequestList.ToArray();
        }
    }

    public static void SetCurrentActivityResolver(Func<object> resolver) => CurrentActivityResolver = resolver;

    private sealed class DeviceFingerprint : IFingerprint
    {
        public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(SupportedAuthenticationType);

        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication) => Task.FromResult(Availability);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            lock (Gate)
                RequestList.Add(authRequestConfig);

            // Without a usable sensor no prompt is shown and the check fails at once.
            var status = Availability switch
            {
                FingerprintAvailability.Available => AuthenticationOutcome,
                FingerprintAvailability.Denied => FingerprintAuthenticationResultStatus.Denied,
                _ => FingerprintAuthenticationResultStatus.NotAvailable
            };

            return Task.FromResult(new FingerprintAuthenticationResult
            {
                Status = status,
                ErrorMessage = status == FingerprintAuthenticationResultStatus.Succeeded ? null : $"Biometric check ended with {status}"
            });
        }
    }
}
