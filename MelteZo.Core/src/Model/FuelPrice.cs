/*
 * Immutable price of one fuel product with its update time; Price is nullable, so a product can be
 * listed without a known price.
 */
namespace MelteZo.Model;

public readonly struct FuelPrice : Core.LocalizableEntity
{
    public FuelProduct FuelProduct { get; }
    public Price? Price { get; }
    public DateTime UpdateDate { get; }

    public FuelPrice(FuelProduct fuelProduct, Price? price, DateTime updateDateTime)
    {
        FuelProduct = fuelProduct;
        Price = price;
        UpdateDate = updateDateTime;
    }
}
