/*
 * Immutable fuel brand with an id, a display name and a sort order, plus a static wildcard brand
 * whose id and name are both "*".
 */
namespace MelteZo.Model;

public readonly struct FuelBrand
{
    public const string WildcardFuelBrandId = "*";
    /// <summary>
    /// int.MaxValue places the wildcard after every other brand when sorting ascending by Order.
    /// </summary>
    public const int WildcardFuelBrandOrder = int.MaxValue;

    public string Id { get; }
    public string Name { get; }
    public int Order { get; }

    public FuelBrand(string id, string name, int order)
    {
        Id = id;
        Name = name;
        Order = order;
    }

    /// <summary>
    /// Only the id is compared, so any brand whose id is "*" counts as the wildcard.
    /// </summary>
    public bool IsWildcard => Id == WildcardFuelBrandId;

    // ReSharper disable once InconsistentNaming
    public static FuelBrand WildcardFuelBrand = new(WildcardFuelBrandId, WildcardFuelBrandId, WildcardFuelBrandOrder);
}
