/*
 * Reports how a sign-in flow ended: whether the user signed in, ticked remember me, chose sign-up
 * or password recovery, or must confirm their email, plus an optional email address.
 */
namespace MelteZo.Model;

public readonly struct SigninResult
{
    public bool DidSignin { get; }
    public bool DidCheckRememberMe { get; }
    public bool DidRequestSignup { get; }
    public bool DidRequestPasswordRecover { get; }
    public bool MustConfirmEmail { get; }
    public string? CustomerEmail { get; }

    /// <summary>
    /// Stores each flag as given and checks no combination of them.
    /// </summary>
    public SigninResult(
        bool didSignin,
        bool boolDidCheckRememberMe,
        bool didRequestSignup,
        bool didRequestPasswordRecover,
        bool mustConfirmEmail,
        string? customerEmail)
    {
        DidSignin = didSignin;
        DidCheckRememberMe = boolDidCheckRememberMe;
        DidRequestSignup = didRequestSignup;
        DidRequestPasswordRecover = didRequestPasswordRecover;
        MustConfirmEmail = mustConfirmEmail;
        CustomerEmail = customerEmail;
    }
}
