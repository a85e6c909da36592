/*
 * Immutable record of five independent boolean notification preferences, settable only through its
 * constructors.
 */
namespace MelteZo.Push.State;

using System.Text.Json.Serialization;

public record NotificationPreferences
{
    public NotificationPreferences()
    {
    }

    /// <summary>
    /// System.Text.Json matches each parameter to the same-named property, ignoring case; a flag
    /// absent from the JSON arrives as false.
    /// </summary>
    [JsonConstructor]
    public NotificationPreferences(bool fuelPreference, bool evPreference, bool northPreference, bool centerPreference, bool southPreference)
    {
        this.FuelPreference = fuelPreference;
        this.EvPreference = evPreference;
        this.NorthPreference = northPreference;
        this.CenterPreference = centerPreference;
        this.SouthPreference = southPreference;
    }

    public bool FuelPreference { get; }

    public bool EvPreference { get; }

    public bool NorthPreference { get; }

    public bool CenterPreference { get; }

    public bool SouthPreference { get; }
}
