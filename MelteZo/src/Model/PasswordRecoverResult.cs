namespace MelteZo.Model;

public class PasswordRecoverResult
{
    public bool DidRecoverPassword { get; }

    /// <summary>
    /// The didSignup argument sets DidRecoverPassword.
    /// </summary>
    public PasswordRecoverResult(bool didSignup)
    {
        DidRecoverPassword = didSignup;
    }
}
