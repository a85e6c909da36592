/*
 * Offers a single currency, the euro, both as the only choice and as the current one.
 */
using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

/// <summary>
/// Prices are in euro.
/// </summary>
public class CurrencyProviderHardCoded : CurrencyProvider
{
    private static readonly Currency Euro = new("€");

    public IEnumerable<Currency> GetCurrencies() => [Euro];

    public Currency GetCurrentCurrency() => Euro;
}
