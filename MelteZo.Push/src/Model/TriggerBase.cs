/*
 * Base of every trigger type here, storing the timestamp once, read-only, to satisfy ITrigger.
 */
namespace MelteZo.Push.Model;

public class TriggerBase : ITrigger
{
    public TriggerBase(DateTime timestamp)
    {
        Timestamp = timestamp;
    }

    public DateTime Timestamp { get; }
}
