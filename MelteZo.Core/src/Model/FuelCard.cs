/*
 * Immutable fuel card snapshot: status, expiry date, holder business, card number and license
 * plate, with the consumed and available amounts measured against a monthly limit, and a hybrid
 * flag.
 */
namespace MelteZo.Model;

public readonly struct FuelCard
{
    public FuelCardStatus Status { get; }
    public string Id { get; }
    public DateTime ExpiryDate { get; }
    public string BusinessName { get; }
    public string CardNumber { get; }
    public string LicensePlate { get; }
    /// <summary>
    /// Money values use decimal, so sums and differences avoid binary floating-point rounding.
    /// </summary>
    public decimal ConsumedAmount { get; }
    public decimal AvailableAmount { get; }
    public decimal MonthlyLimit { get; }
    public bool IsHybrid { get; }

    /// <summary>
    /// cardNumber comes before businessName here, the reverse of the property order; because both
    /// are strings, swapping them still compiles.
    /// </summary>
    public FuelCard(FuelCardStatus status, string id, DateTime expiryDate, string cardNumber, string businessName, string licensePlate,
        decimal consumedAmount, decimal availableAmount, decimal monthlyLimit, bool isHybrid)
    {
        BusinessName = businessName;
        Status = status;
        Id = id;
        ExpiryDate = expiryDate;
        CardNumber = cardNumber;
        LicensePlate = licensePlate;
        ConsumedAmount = consumedAmount;
        AvailableAmount = availableAmount;
        MonthlyLimit = monthlyLimit;
        IsHybrid = isHybrid;
    }
}
