/*
 * Immutable fuel product: an id, a display name and the FuelType it belongs to.
 */
namespace MelteZo.Model;

public readonly struct FuelProduct : Core.LocalizableEntity
{
    public string Id { get; }
    public string Name { get; }
    public FuelType FuelType { get; }

    public FuelProduct(string id, string name, FuelType fuelType)
    {
        Id = id;
        Name = name;
        FuelType = fuelType;
    }
}
