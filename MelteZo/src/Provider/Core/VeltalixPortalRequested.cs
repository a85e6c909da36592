using System.Collections.Generic;

namespace MelteZo.Provider.Core
{
    /// <summary>
    /// The customer asked to open the portal at this address.
    /// </summary>
    public class VeltalixPortalRequested : AnalyticsEvent
    {
        public VeltalixPortalRequested(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        public string Name => nameof(VeltalixPortalRequested);

        public Dictionary<string, string> ToDictionary() => new() { [nameof(Uri)] = Uri };
    }
}
