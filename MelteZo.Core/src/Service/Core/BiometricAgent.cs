/*
 * Biometric capability checks, authentication and the storing of the biometric login choice. It
 * also defines the sensor-type and status enums.
 */
using System.Threading.Tasks;

namespace MelteZo.Service.Core;

public interface BiometricAgent
{
    Task<BiometricAuthenticationType> GetSupportedAuthenticationType();

	Task<BiometricAuthenticationResult> PerformAuthentication(string message);

    Task<bool> IsBiometricSensorAvailable();

    /// <summary>
    /// The nullable bool has a third state, which means no answer was given on denial.
    /// </summary>
    Task<bool> SecurelyStoreBiometryChoice(bool shouldUseBiometricLogin, bool? nullableDeniesUseOfBiometricLogin);
}

/// <summary>
/// None is zero and the default. Aliases share numbers, so TouchId == Fingerprint, and a switch
/// cannot list both.
/// </summary>
public enum BiometricAuthenticationType
{
	None,
	Fingerprint,
	Face,

	// The same sensor types under the names the sign-in and settings pages use.
	NONE = None,
	NoAuthentication = None,
	TouchId = Fingerprint,
	FingerprintAuthentication = Fingerprint,
	FaceId = Face,
	FaceAuthentication = Face
}

/// <summary>
/// Outcome states of an authentication attempt. Unknown is zero and the default.
/// </summary>
public enum BiometricAuthenticationStatus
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
