/*
 * Trigger with no data of its own beyond the timestamp kept by TriggerBase.
 */
namespace MelteZo.Push.Model;

public class AccountRegistration : TriggerBase
{
    public AccountRegistration(DateTime timestamp) : base(timestamp)
    {
    } 
}
