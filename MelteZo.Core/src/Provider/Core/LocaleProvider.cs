/*
 * Gives the preferred and fallback two-letter language codes asynchronously, and the search-radius
 * unit synchronously.
 */
using System;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface LocaleProvider
{
    Task<String> GetTwoLetterIsoLanguageName();

    Task<String> GetTwoLetterIsoFallbackLanguageName();

    String GetSearchRadiusUnitOfMeasure();
}
