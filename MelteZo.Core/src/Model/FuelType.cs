/*
 * Immutable fuel type with an id and a name; the static WildcardFuelType uses "*" for both, and
 * IsWildcard compares only the id with that value.
 */
namespace MelteZo.Model;

public readonly struct FuelType : Core.LocalizableEntity
{
    public const string WildcardFuelTypeId = "*";
    public string Id { get; }
    public string Name { get; }

    public FuelType(string id, string name)
    {
        Id = id;
        Name = name;
    }

    public bool IsWildcard => Id == WildcardFuelTypeId;

    // ReSharper disable once InconsistentNaming
    public static FuelType WildcardFuelType = new(WildcardFuelTypeId, WildcardFuelTypeId);
}
