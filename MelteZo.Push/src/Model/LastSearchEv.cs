/*
 * Immutable trigger holding a search timestamp plus two strings, Recharge and Socket, stored
 * exactly as given.
 */
namespace MelteZo.Push.Model;

public class LastSearchEv : TriggerBase
{
    public LastSearchEv(DateTime timestamp, string recharge, string socket) : base(timestamp)
    {
        Recharge = recharge;
        Socket = socket;
    }

    public string Recharge { get; }

    public string Socket { get; }
}
