/*
 * Fetches agreements and customer consents from a remote REST API with Flurl, maps the JSON DTOs
 * into model objects, and returns each result as a tuple of a CallResult and the data. The
 * agreements request is localized with a language picked by GetSafeLanguage from the configured
 * allowed locales. The consents request sends a customer bearer token and, if the first attempt
 * fails with a token-expired error, requests a token again with the flag set to true and retries
 * once. Errors from the HTTP calls are not rethrown: they become a CallResult paired with null
 * data.
 */
using MelteZo.Dto;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Xform;
using Flurl;
using Flurl.Http;
using Microsoft.Maui.Controls;

namespace MelteZo.Provider;

public class AgreementProviderApi : AgreementProvider
{
    #region Constructor

    public AgreementProviderApi(AppConfigurationProvider configurationProvider,
        MelteZoStore melteZoStore, LocaleProvider localeProvider, UtilizerProvider utilizerProvider)
    {
        ConfigurationProvider = configurationProvider;
        LocaleProvider = localeProvider;
        MelteZoStore = melteZoStore;
        UtilizerProvider = utilizerProvider;
    }

    #endregion

    #region Property

    private AppConfigurationProvider ConfigurationProvider { get; }
    private LocaleProvider LocaleProvider { get; }
    private MelteZoStore MelteZoStore { get; }
    private UtilizerProvider UtilizerProvider { get; }

    #endregion

    #region Command

    /// <summary>
    /// Configuration is read before the try, so errors from it or from choosing a language reach
    /// the caller instead of becoming a CallResult.
    /// </summary>
    public async Task<(CallResult CallResult, IEnumerable<Agreement> Agreements)> GetAgreements()
    {
        IEnumerable<Agreement> agreements = default!;
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        var language = await GetSafeLanguage();
        var agreementUrl = configuration.VeltalixApiRoot
            .AppendPathSegment("agreements")
            .SetQueryParam("language", language);

        try
        {
            // The timeout comes from configuration in seconds, so a value of 30 becomes a
            // 30-second limit on the whole request.
            var result = await agreementUrl.WithTimeout(TimeSpan.FromSeconds(configuration.ApiCallTimeoutS))
                .WithHeader("Accept", "*/*")
                .WithHeader("X-Client-Id", "YOUR_CLIENT_ID")
                .WithHeader("X-Client-Secret", "YOUR_CLIENT_SECRET")
                .GetJsonAsync<DtoAgreements>();

            agreements = result.ToAgreements();

            return (CallResult.Ok, agreements);
        }
        catch (Exception e)
        {
            // On failure the caller gets the mapped status and null agreements, despite the
            // non-nullable tuple type.
            var callResult = e.ToCallStatus();
            await e.GetErrorResponse();

            return (callResult, null)!;
        }
    }

    /// <summary>
    /// The first attempt passes false to GetAccessToken, and true is passed only after a
    /// token-expired error.
    /// </summary>
    public async Task<(CallResult CallResult, IEnumerable<Consent> Consents)> GetConsents(string customerId)
    {
        IEnumerable<Consent> consents = default!;


        var accessToken = await
            CustomerTokenHandler.GetAccessToken(false,
                MelteZoStore, ConfigurationProvider, UtilizerProvider);

        try
        {
            consents = await TryAndGetConsents(customerId, accessToken);
            return (CallResult.Ok, consents);
        }
        catch (Exception e1)
        {
            await e1.GetErrorResponse();

            // Only one retry is made, and a second failure of any kind is returned as its status.
            if (e1.IsTokenExpiredExcption())
            {
                accessToken = await
                    CustomerTokenHandler.GetAccessToken(true, MelteZoStore, ConfigurationProvider,
                        UtilizerProvider);

                try
                {
                    consents = await TryAndGetConsents(customerId, accessToken);
                    return (CallResult.Ok, consents);
                }
                catch (Exception e2)
                {
                    return (e2.ToCallStatus(), null)!;
                }
            }
            else
            {
                return (e1.ToCallStatus(), null)!;
            }
        }
    }

    /// <summary>
    /// For example, a device language "de", a fallback "en" and allowed locales ["en","fr"] give
    /// "EN", because "DE" is not allowed. The comparison ignores case because both sides are
    /// uppercased.
    /// </summary>
    private async Task<string> GetSafeLanguage()
    {
        var language = (await LocaleProvider.GetTwoLetterIsoLanguageName()).ToUpper();
        var fallbackLanguage = (await LocaleProvider.GetTwoLetterIsoFallbackLanguageName()).ToUpper();

        var configuration = await ConfigurationProvider.GetAppConfiguration();
        var allowedLanguages = configuration
            .AllowedLocales
            .Select(l => l.ToUpper())
            .ToList();

        if (allowedLanguages.Contains(language))
        {
            return language;
        }

        return allowedLanguages.Contains(fallbackLanguage)
            ? fallbackLanguage
            : configuration.AllowedLocales.First();
    }

    /// <summary>
    /// Has no try/catch, so exceptions reach GetConsents, which decides whether to retry.
    /// </summary>
    private async Task<IEnumerable<Consent>> TryAndGetConsents(string customerId, string accessToken)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();
        var dtoConsents = await configuration.VeltalixApiRoot.AppendPathSegment("consents")
            .AppendPathSegment(customerId)
            .WithTimeout(TimeSpan.FromSeconds(configuration.ApiCallTimeoutS))
            .WithHeader("Accept", "*/*")
            .WithHeader("Authorization", $"Bearer {accessToken}")
            .GetJsonAsync<DtoConsents>();

        var consents = new List<Consent>();
        foreach (var dtoConsent in dtoConsents.data)
        {
            // Only consents whose value is true are kept, and each becomes a Consent holding just
            // its id.
            if (dtoConsent.value)
            {
                var consent = new Consent(dtoConsent.id);
                consents.Add(consent);
            }
        }

        return consents;
    }

    #endregion
}
