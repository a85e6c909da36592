/*
 * Immutable record of the last app-open time and the MustPushRegistered flag, set only through a
 * constructor.
 */
namespace MelteZo.Push.State;

using System;
using System.Text.Json.Serialization;

public record PushRegistrationState
{
    public PushRegistrationState()
    {
    }

    /// <summary>
    /// Used by deserialization, since the properties lack setters.
    /// </summary>
    [JsonConstructor]
    public PushRegistrationState(DateTime currentLastOpenApp, bool mustPushRegistered)
    {
        this.CurrentLastOpenApp = currentLastOpenApp;
        this.MustPushRegistered = mustPushRegistered;
    }

    public DateTime CurrentLastOpenApp { get; }

    public bool MustPushRegistered { get; }
}
