/*
 * Supplies a fixed AppConfiguration written in code instead of fetching one. Every call returns
 * the same values, with no I/O and no failure path.
 */
using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

/// <summary>
/// A configuration written in code, with placeholder addresses.
/// </summary>
public class AppConfigurationProviderHardCoded : AppConfigurationProvider
{
    #region Property

    /// <summary>
    /// Built once, on first use of the class. Some values describe one quantity in different units:
    /// the 10 km default distance equals the 10000 m search radius, 10 is also one of the offered
    /// search radiuses, and 60000 ms is one minute.
    /// </summary>
    private static readonly AppConfiguration Configuration = new(
        defaultServiceStationSearchDistanceKm: 10,
        twoLetterIsoFallbackLanguageName: "it",
        apiCallTimeoutS: 30,
        veltalixApiRoot: "https://YOUR_VELTALIX_API_HOST",
        // 8 to 20 characters with a lower-case letter, an upper-case letter, a digit and one of
        // _ . ! @ $ * = - ?
        passwordRegEx: @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[_.!@$*=\-?])[A-Za-z\d_.!@$*=\-?]{8,20}$",
        numberOfTransactionsInPage: 20,
        selectedCardDelayMs: 500,
        privacyUri: "https://YOUR_WEB_PAGES_HOST/privacy",
        serviceStationsSearchRadiusM: 10000,
        mapPlaceholderBottomLeftLatitude: 36.6,
        mapPlaceholderBottomLeftLongitude: 6.6,
        mapPlaceholderTopRightLatitude: 47.1,
        mapPlaceholderTopRightLongitude: 18.5,
        fallbackMapCenterLatitude: 45.4642,
        fallbackMapCenterLongitude: 9.19,
        gpsTimeoutS: 10,
        defaultMapRadiusM: 5000,
        maxNumberOfServiceStationsInHomePage: 50,
        searchInThisAreaTriggerDistanceM: 1000,
        maxAutocompleteServiceStations: 5,
        maxDateHumanizerDaysOffset: 7,
        searchRadiusesKm: [5, 10, 25, 50],
        directionRadiusesKm: [5, 10, 25, 50],
        obsoletePricePastDays: 7,
        allowedLocales: ["it", "en"],
        addressSearchTriggerTimeMs: 500,
        addressSearchTriggerMinLength: 3,
        addressSearchTimeoutMs: 10000,
        pinDisplaySelfDestructionTimerMs: 60000,
        disclaimerMessage: "I prezzi mostrati sono indicativi e possono differire da quelli praticati alla stazione.",
        webPagesBaseUri: "https://YOUR_WEB_PAGES_HOST/");

    #endregion

    #region Command

    /// <summary>
    /// Task.FromResult returns an already completed task, so callers that await it continue at
    /// once. The struct is returned by value, so a caller cannot change the scalar fields of the
    /// static copy.
    /// </summary>
    public Task<AppConfiguration> GetAppConfiguration()
    {
        return Task.FromResult(Configuration);
    }

    #endregion
}
