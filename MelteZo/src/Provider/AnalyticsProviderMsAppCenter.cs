/*
 * Forwards each analytics event to App Center Analytics, sending the event's name with its
 * dictionary form as the event properties.
 */
using MelteZo.Provider.Core;
using Microsoft.AppCenter.Analytics;

namespace MelteZo.Provider;

public class AnalyticsProviderMsAppCenter : AnalyticsProvider
{
    public void TrackEvent(AnalyticsEvent evt)
    {
        var dict = evt.ToDictionary();
        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(evt.Name, dict);
    }
}
