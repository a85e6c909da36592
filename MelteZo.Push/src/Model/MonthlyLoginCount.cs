/*
 * Trigger with a timestamp and an integer login count, both read-only after construction.
 */
namespace MelteZo.Push.Model;

public class MonthlyLoginCount : TriggerBase
{
    public MonthlyLoginCount(DateTime timestamp, int loginCount) : base(timestamp)
    {
        LoginCount = loginCount;
    }

    public int LoginCount { get; }
}
