// Stands in for the .NET Airship binding's channel attribute editor. Set operations wait until
// Apply, which hands them to the channel and starts the editor afresh.
namespace AirshipDotNet.Attributes;

public class AttributeEditor
{
    private readonly Action<IEnumerable<Action<IDictionary<string, object>>>> _apply;
    private readonly List<Action<IDictionary<string, object>>> _operations = new();

    internal AttributeEditor(Action<IEnumerable<Action<IDictionary<string, object>>>> apply)
    {
        _apply = apply;
    }

    public AttributeEditor SetAttribute(string key, int value) => Set(key, value);

    public AttributeEditor SetAttribute(string key, DateTime value) => Set(key, value);

    public void Apply()
    {
        _apply(_operations.ToArray());
        _operations.Clear();
    }

    private AttributeEditor Set(string key, object value)
    {
        _operations.Add(attributes => attributes[key] = value);
        return this;
    }
}
