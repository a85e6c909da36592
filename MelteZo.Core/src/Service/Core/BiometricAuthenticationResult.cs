namespace MelteZo.Service.Core;

/// <summary>
/// Outcome of one biometric check; only Succeeded counts as authenticated.
/// </summary>
public readonly struct BiometricAuthenticationResult
{
    public BiometricAuthenticationStatus Status { get; }
    public string ErrorMessage { get; }

    public bool Authenticated => Status == BiometricAuthenticationStatus.Succeeded;

    public BiometricAuthenticationResult(BiometricAuthenticationStatus status, string errorMessage)
    {
        Status = status;
        ErrorMessage = errorMessage;
    }
}
