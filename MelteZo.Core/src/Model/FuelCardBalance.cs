/*
 * Immutable balance reading for the card identified by FuelCardId: available and consumed amounts,
 * the monthly limit, and when the balance was last updated.
 */
namespace MelteZo.Model;

public readonly struct FuelCardBalance
{
    public string FuelCardId { get; }
    public decimal AvailableAmount { get; }
    public decimal ConsumedAmount { get; }
    public decimal MonthlyLimit { get; }
    /// <summary>
    /// Set from balanceUpdateDateTime; it tells how current the three amounts are.
    /// </summary>
    public DateTime BalanceUpdateDateTime { get; }

    public FuelCardBalance(string fuelCardId, decimal availableAmount, decimal consumedAmount,
        decimal monthlyLimit, DateTime balanceUpdateDateTime)
    {
        FuelCardId = fuelCardId;
        AvailableAmount = availableAmount;
        ConsumedAmount = consumedAmount;
        MonthlyLimit = monthlyLimit;
        BalanceUpdateDateTime = balanceUpdateDateTime;
    }
}
