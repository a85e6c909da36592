/*
 * Immutable record of one fuel card purchase: the product, station name, brand, city and site
 * location, the time of the sale, and the VAT-inclusive total, quantity and unit price.
 */
namespace MelteZo.Model;

public readonly struct FuelCardTransaction
{
    public string TransactionId { get; }
    public string ProductDescription { get; }
    public string City { get; }
    public string StationName { get; }
    public string Brand { get; }
    /// <summary>
    /// Nothing here checks that AmountIncVat equals Quantity times UnitPriceIncVat; each value is
    /// stored exactly as it was passed in.
    /// </summary>
    public decimal AmountIncVat { get; }
    public decimal Quantity { get; }
    public decimal UnitPriceIncVat { get; }
    public string SiteLocation { get; }
    public DateTime TransactionDate { get; }
    public bool IsHybrid { get; }

    /// <summary>
    /// Six parameters are strings, so callers must keep this order; for example, swapping city and
    /// stationName would still compile.
    /// </summary>
    public FuelCardTransaction(string transactionId, string productDescription, string city, string stationName,
        string brand, decimal amountIncVat, decimal quantity, decimal unitPriceIncVat, string siteLocation,
        DateTime transactionDate, bool isHybrid)
    {
        TransactionId = transactionId;
        ProductDescription = productDescription;
        City = city;
        StationName = stationName;
        Brand = brand;
        AmountIncVat = amountIncVat;
        Quantity = quantity;
        UnitPriceIncVat = unitPriceIncVat;
        SiteLocation = siteLocation;
        TransactionDate = transactionDate;
        IsHybrid = isHybrid;
    }
}
