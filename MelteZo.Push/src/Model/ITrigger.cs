/*
 * Contract every trigger type meets: a read-only timestamp and no other members.
 */
namespace MelteZo.Push.Model;

public interface ITrigger
{
    DateTime Timestamp { get; }
}
