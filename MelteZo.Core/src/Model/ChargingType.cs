namespace MelteZo.Model;

/// <summary>
/// Charging speed class of a charging point, e.g. "standard", "fast" or "ultraFast".
/// </summary>
public readonly struct ChargingType
{
    public string Id { get; }
    public string Name { get; }

    public ChargingType(string id, string name)
    {
        Id = id;
        Name = name;
    }
}
