// Stands in for Microsoft.AppCenter.Analytics.Analytics (package Microsoft.AppCenter.Analytics).
// Events are kept in memory (TrackedEvents) instead of being sent; like the real SDK, an event
// tracked before AppCenter.Start has started Analytics is dropped.
namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
    private static readonly object Gate = new();
    private static readonly List<(string Name, IReadOnlyDictionary<string, string> Properties)> Events = new();

    /// <summary>The events recorded while Analytics was started, oldest first.</summary>
    public static IReadOnlyList<(string Name, IReadOnlyDictionary<string, string> Properties)> TrackedEvents
    {
        get
        {
            lock (Gate)
                return Events.ToArray();
        }
    }

    public static void TrackEvent(string name, IDictionary<string, string> properties = null)
    {
        if (!AppCenter.StartedServices.Contains(typeof(Analytics)))
            return;

        // The properties are copied, so later changes to the caller's dictionary do not alter the event.
        var recorded = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());

        lock (Gate)
            Events.Add((name, recorded));
    }
}
