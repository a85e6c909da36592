/*
 * Trigger with no data of its own beyond its TriggerBase timestamp.
 */
namespace MelteZo.Push.Model;

public class SwitchToEv : TriggerBase
{
    public SwitchToEv(DateTime timestamp) : base(timestamp)
    {
    }
}
