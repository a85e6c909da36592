/*
 * Reports whether a sign-up completed and whether the email address was confirmed during it.
 */
namespace MelteZo.Model;

public readonly struct SignupResult
{
    public bool DidSignup { get; }
    public bool DidConfirmEmail { get; }

    public SignupResult(
        bool didSignup,
        bool didConfirmEmail)
    {
        DidSignup = didSignup;
        DidConfirmEmail = didConfirmEmail;
    }
}
