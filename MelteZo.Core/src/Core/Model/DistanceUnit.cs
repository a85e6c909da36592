/*
 * Immutable description of a distance unit: an id, a display abbreviation and the factor that
 * turns a value in this unit into meters.
 */
namespace MelteZo.Core.Model;

public readonly struct DistanceUnit
{
    public string Id { get; }
    public string Abbreviation { get; }
    // Conversion multiplier to meters
    public double ToMetersMultiplier { get; }

    public DistanceUnit(string id, string abbreviation, double toMetersMultiplier)
    {
        Id = id;
        Abbreviation = abbreviation;
        ToMetersMultiplier = toMetersMultiplier;
    }
}
