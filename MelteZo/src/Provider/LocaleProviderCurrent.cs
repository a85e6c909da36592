using System.Globalization;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

/// <summary>
/// The device's current language; the fallback language comes from the app configuration.
/// </summary>
public class LocaleProviderCurrent(AppConfigurationProvider appConfigurationProvider) : LocaleProvider
{
    AppConfigurationProvider AppConfigurationProvider { get; } = appConfigurationProvider;

    public Task<string> GetTwoLetterIsoLanguageName() =>
        Task.FromResult(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

    public async Task<string> GetTwoLetterIsoFallbackLanguageName() =>
        (await AppConfigurationProvider.GetAppConfiguration()).TwoLetterIsoFallbackLanguageName;

    public string GetSearchRadiusUnitOfMeasure() => "km";
}
