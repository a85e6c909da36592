/*
 * Trigger with no data beyond the read-only timestamp that TriggerBase stores.
 */
namespace MelteZo.Push.Model;

public class HasIssue : TriggerBase
{
    public HasIssue(DateTime timestamp) : base(timestamp)
    {
    }
}
