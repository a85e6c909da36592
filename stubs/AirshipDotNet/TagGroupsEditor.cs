// Stands in for the .NET Airship binding's tag group editor (channel or contact). Add and remove
// operations wait until Apply, which hands them in order to their owner and starts the editor afresh,
// so one editor can be applied more than once.
namespace AirshipDotNet.Channel;

public class TagGroupsEditor
{
    private readonly Action<IEnumerable<(bool Add, string Group, IEnumerable<string> Tags)>> _apply;
    private readonly List<(bool Add, string Group, IEnumerable<string> Tags)> _operations = new();

    internal TagGroupsEditor(Action<IEnumerable<(bool Add, string Group, IEnumerable<string> Tags)>> apply)
    {
        _apply = apply;
    }

    public TagGroupsEditor AddTag(string tag, string group) => AddTags(new[] { tag }, group);

    public TagGroupsEditor AddTags(ICollection<string> tags, string group)
    {
        _operations.Add((true, group, tags.ToArray()));
        return this;
    }

    public TagGroupsEditor RemoveTags(ICollection<string> tags, string group)
    {
        _operations.Add((false, group, tags.ToArray()));
        return this;
    }

    public void Apply()
    {
        _apply(_operations.ToArray());
        _operations.Clear();
    }
}
