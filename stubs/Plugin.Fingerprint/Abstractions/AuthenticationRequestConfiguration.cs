// Stands in for Plugin.Fingerprint.Abstractions.AuthenticationRequestConfiguration (package Plugin.Fingerprint).
namespace Plugin.Fingerprint.Abstractions;

public class AuthenticationRequestConfiguration
{
    public AuthenticationRequestConfiguration(string title, string reason)
    {
        Title = title;
        Reason = reason;
    }

    public string Title { get; }

    public string Reason { get; }

    public string CancelTitle { get; set; }

    public string FallbackTitle { get; set; }

    public bool AllowAlternativeAuthentication { get; set; }

    /// <summary>
    /// Starts false here; Plugin.Fingerprint starts it true.
    /// </summary>
    public bool ConfirmationRequired { get; set; }
}
