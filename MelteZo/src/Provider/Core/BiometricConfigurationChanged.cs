using System.Collections.Generic;

namespace MelteZo.Provider.Core
{
    /// <summary>
    /// A change of the biometric sign-in setting (Enabled or Disabled).
    /// </summary>
    public class BiometricConfigurationChanged : AnalyticsEvent
    {
        public BiometricConfigurationChanged(string newConfiguration)
        {
            NewConfiguration = newConfiguration;
        }

        public string NewConfiguration { get; }

        public string Name => nameof(BiometricConfigurationChanged);

        public Dictionary<string, string> ToDictionary() => new() { [nameof(NewConfiguration)] = NewConfiguration };
    }
}
