/*
 * Holds one read-only flag, set at construction, telling whether password recovery succeeded.
 */
namespace MelteZo.Model;

public class PasswordRecoverResult
{
    public bool DidRecoverPassword { get; }

    public PasswordRecoverResult(bool didRecoverPassword)
    {
        DidRecoverPassword = didRecoverPassword;
    }
}
