/*
 * Sends AnalyticsEvent instances to an analytics backend.
 */
namespace MelteZo.Provider.Core;

public interface AnalyticsProvider
{
    void TrackEvent(AnalyticsEvent evt);
}
