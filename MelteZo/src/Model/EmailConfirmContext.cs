/*
 * Immutable value wrapping a customer email address, set once at construction.
 */
namespace MelteZo.Model;

public readonly struct EmailConfirmContext
{
    public string CustomerEmail { get; }
    
    public EmailConfirmContext(string customerEmail)
    {
        CustomerEmail = customerEmail;
    }
}
