/*
 * Immutable record pairing a last interaction time with a daily-user flag, rebuilt from JSON
 * through the annotated constructor.
 */
namespace MelteZo.Push.State;

using System;
using System.Text.Json.Serialization;

public record DailyUserState
{
    /// <summary>
    /// Leaves LastInteraction at DateTime.MinValue and IsDailyUser false.
    /// </summary>
    public DailyUserState()
    {
    }

    [JsonConstructor]
    public DailyUserState(DateTime lastInteraction, bool isDailyUser)
    {
        this.LastInteraction = lastInteraction;
        this.IsDailyUser = isDailyUser;
    }

    public DateTime LastInteraction { get; }

    public bool IsDailyUser { get; }
}
