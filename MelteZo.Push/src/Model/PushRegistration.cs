namespace MelteZo.Push.Model;

/// <summary>
/// Trigger with the last app open and whether push registration must be sent to the server.
/// </summary>
public class PushRegistration : TriggerBase
{
    public PushRegistration(DateTime timestamp, bool mustPushRegistration) : base(timestamp)
    {
        MustPushRegistration = mustPushRegistration;
    }

    // This field is set to true when persistent state (to avoid sending requests to server)
    // has detected that the push registration must be updated.
    public bool MustPushRegistration { get; }
}
