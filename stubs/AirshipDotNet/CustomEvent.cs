// Stands in for AirshipDotNet.Analytics.CustomEvent (the .NET Airship binding).
namespace AirshipDotNet.Analytics;

public class CustomEvent
{
    private readonly Dictionary<string, string> _properties = new();

    public CustomEvent(string eventName)
    {
        EventName = eventName;
    }

    public string EventName { get; }

    public IReadOnlyDictionary<string, string> Properties => _properties;

    public void AddProperty(string name, string value) => _properties[name] = value;
}
