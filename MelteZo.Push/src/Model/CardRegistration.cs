/*
 * Trigger carrying only a timestamp, which TriggerBase stores; it adds no fields.
 */
namespace MelteZo.Push.Model;

public class CardRegistration : TriggerBase
{
    public CardRegistration(DateTime timestamp) : base(timestamp)
    {
    }
}
