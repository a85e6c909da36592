// Stands in for AirshipDotNet.Airship (the .NET Airship binding). Nothing is sent to a server: the
// channel and the contact are kept in memory and can be read back (CustomEvents, ChannelAttributes,
// ChannelTagGroups, ContactTagGroups, NamedUser, ChannelId, UserNotificationsEnabled).
using AirshipDotNet.Analytics;
using AirshipDotNet.Attributes;
using AirshipDotNet.Channel;

namespace AirshipDotNet;

public class Airship
{
    private readonly object _gate = new();
    private readonly List<CustomEvent> _customEvents = new();
    private readonly Dictionary<string, object> _channelAttributes = new();
    private readonly Dictionary<string, HashSet<string>> _channelTagGroups = new();
    private readonly Dictionary<string, HashSet<string>> _contactTagGroups = new();
    private string _namedUser;

    private Airship()
    {
        // The channel is created once, when the SDK first runs.
        ChannelId = Guid.NewGuid().ToString("D");
    }

    public static Airship Instance { get; } = new Airship();

    public string ChannelId { get; }

    public bool UserNotificationsEnabled { get; set; }

    /// <summary>The contact's named user; null when the contact is anonymous.</summary>
    public string NamedUser
    {
        get
        {
            lock (_gate)
                return _namedUser;
        }
        set
        {
            lock (_gate)
                _namedUser = value;
        }
    }

    /// <summary>The custom events added so far, oldest first.</summary>
    public IReadOnlyList<CustomEvent> CustomEvents
    {
        get
        {
            lock (_gate)
                return _customEvents.ToArray();
        }
    }

    /// <summary>The channel's attributes by name (int or DateTime values).</summary>
    public IReadOnlyDictionary<string, object> ChannelAttributes
    {
        get
        {
            lock (_gate)
                return new Dictionary<string, object>(_channelAttributes);
        }
    }

    /// <summary>The channel's tags by group; a group without tags is not listed.</summary>
    public IReadOnlyDictionary<string, IReadOnlySet<string>> ChannelTagGroups => CopyTagGroups(_channelTagGroups);

    /// <summary>The contact's tags by group; a group without tags is not listed.</summary>
    public IReadOnlyDictionary<string, IReadOnlySet<string>> ContactTagGroups => CopyTagGroups(_contactTagGroups);

    /// <summary>Calls back at once with the named user.</summary>
    public void GetNamedUser(Action<string> namedUser) => namedUser(NamedUser);

    public void AddCustomEvent(CustomEvent customEvent)
    {
        lock (_gate)
            _customEvents.Add(customEvent);
    }

    public AttributeEditor EditChannelAttributes() =>
        new AttributeEditor(operations =>
        {
            lock (_gate)
            {
                foreach (var operation in operations)
                    operation(_channelAttributes);
            }
        });

    public TagGroupsEditor EditChannelTagGroups() => new TagGroupsEditor(operations => ApplyTagOperations(_channelTagGroups, operations));

    public TagGroupsEditor EditContactTagGroups() => new TagGroupsEditor(operations => ApplyTagOperations(_contactTagGroups, operations));

    /// <summary>The contact becomes anonymous again: its named user and its tags are gone.</summary>
    public void ResetContact()
    {
        lock (_gate)
        {
            _contactTagGroups.Clear();
            _namedUser = null;
        }
    }

    private void ApplyTagOperations(Dictionary<string, HashSet<string>> tagGroups,
                                    IEnumerable<(bool Add, string Group, IEnumerable<string> Tags)> operations)
    {
        lock (_gate)
        {
            foreach (var (add, group, tags) in operations)
            {
                if (!tagGroups.TryGetValue(group, out var groupTags))
                    groupTags = tagGroups[group] = new HashSet<string>();

                if (add)
                    groupTags.UnionWith(tags);
                else
                    groupTags.ExceptWith(tags);

                if (groupTags.Count == 0)
                    tagGroups.Remove(group);
            }
        }
    }

    private IReadOnlyDictionary<string, IReadOnlySet<string>> CopyTagGroups(Dictionary<string, HashSet<string>> tagGroups)
    {
        lock (_gate)
            return tagGroups.ToDictionary(group => group.Key, group => (IReadOnlySet<string>)new HashSet<string>(group.Value));
    }
}
