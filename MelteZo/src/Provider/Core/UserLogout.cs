using System.Collections.Generic;

namespace MelteZo.Provider.Core
{
    /// <summary>
    /// The customer signed out.
    /// </summary>
    public class UserLogout : AnalyticsEvent
    {
        public string Name => nameof(UserLogout);

        public Dictionary<string, string> ToDictionary() => new();
    }
}
