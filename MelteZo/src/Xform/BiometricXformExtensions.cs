/*
 * Maps a fingerprint plugin result onto the app's biometric result and keeps its error message.
 */
using MelteZo.Service.Core;
using Plugin.Fingerprint.Abstractions;

namespace MelteZo.Xform;

public static class BiometricXformExtensions
{
    public static BiometricAuthenticationResult ToBiometricAuthenticationResult(this FingerprintAuthenticationResult xPlatformResult)
    {
        // Status is matched by member name, and Enum.Parse throws for a name that the app's enum
        // lacks.
        BiometricAuthenticationStatus status = (BiometricAuthenticationStatus)Enum.Parse(typeof(BiometricAuthenticationStatus), xPlatformResult.Status.ToString());
        string message = xPlatformResult.ErrorMessage;

        return new BiometricAuthenticationResult(status, message);
    }
}
