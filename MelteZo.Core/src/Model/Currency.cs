/*
 * Holds the symbol printed next to prices, such as "€".
 */
namespace MelteZo.Model;

public readonly struct Currency
{
    public string Symbol { get; }

    public Currency(string symbol)
    {
        Symbol = symbol;
    }
}
