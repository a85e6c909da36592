/*
 * Immutable amount of money: a decimal denomination in a given Currency.
 */
using MelteZo.Model.Core;

namespace MelteZo.Model;

public readonly struct Price : LocalizableEntity
{
    public Currency Currency { get; }
    public decimal Denomination { get; }

    public Price(Currency currency, decimal denomination)
    {
        Currency = currency;
        Denomination = denomination;
    }
}
