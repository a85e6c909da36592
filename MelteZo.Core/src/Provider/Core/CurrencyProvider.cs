/*
 * An injectable source of the available currencies and the current currency, read synchronously.
 */
using MelteZo.Core;
using MelteZo.Model;
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface CurrencyProvider : Injectable
{
    IEnumerable<Currency> GetCurrencies();

    Currency GetCurrentCurrency();
}
