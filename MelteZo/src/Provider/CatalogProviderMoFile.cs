using System.Globalization;
using MelteZo.Provider.Core;
using NGettext;

namespace MelteZo.Provider;

/// <summary>
/// Loads the gettext catalog of the device language from the embedded i18n/{language}.mo; the
/// texts are written in Italian, so without a catalog the Italian text is shown.
/// </summary>
public class CatalogProviderMoFile(LocaleProvider localeProvider) : CatalogProvider
{
    LocaleProvider LocaleProvider { get; } = localeProvider;

    ICatalog? Catalog { get; set; }

    public async Task<ICatalog> GetLocalCatalog()
    {
        if (Catalog != null)
            return Catalog;

        var language = await LocaleProvider.GetTwoLetterIsoLanguageName();
        var culture = new CultureInfo(language);
        using var moFile = typeof(CatalogProviderMoFile).Assembly.GetManifestResourceStream($"MelteZo.i18n.{language}.mo");

        Catalog = moFile == null ? new Catalog(culture) : new Catalog(moFile, culture);

        return Catalog;
    }
}
