using System.Collections.Generic;

namespace MelteZo.Provider.Core
{
    /// <summary>
    /// The search filters of the stations tab were applied.
    /// </summary>
    public class ServiceStationsFiltersApplied : AnalyticsEvent
    {
        public string Name => nameof(ServiceStationsFiltersApplied);

        public Dictionary<string, string> ToDictionary() => new();
    }
}
