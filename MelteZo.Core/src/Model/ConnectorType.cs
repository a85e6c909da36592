namespace MelteZo.Model;

/// <summary>
/// Plug type of a charging point; DeftPowerCode is the code the backend names the connector by.
/// </summary>
public readonly struct ConnectorType
{
    public string Id { get; }
    public string Name { get; }
    public string DeftPowerCode { get; }

    public ConnectorType(string id, string name, string deftPowerCode)
    {
        Id = id;
        Name = name;
        DeftPowerCode = deftPowerCode;
    }
}
