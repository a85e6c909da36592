/*
 * Immutable trigger carrying a timestamp and five independent flags, two for product kind and
 * three for region, taken by the constructor in that order; nothing here stops several flags from
 * being true at once.
 */
namespace MelteZo.Push.Model;

public class PreferencesTag : TriggerBase
{
    public PreferencesTag(DateTime timestamp, bool isFuelProduct, bool isElectricProduct, bool isNorth, bool isCenter, bool isSouth) : base(timestamp)
    {
        IsFuelProduct = isFuelProduct;
        IsElectricProduct = isElectricProduct;
        IsNorth = isNorth;
        IsCenter = isCenter;
        IsSouth = isSouth;
    }

    public bool IsFuelProduct { get; }

    public bool IsElectricProduct { get; }

    public bool IsNorth { get; }

    public bool IsCenter { get; }

    public bool IsSouth { get; }
}
