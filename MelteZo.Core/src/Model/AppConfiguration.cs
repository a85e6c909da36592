/*
 * Carries every tunable setting the app reads at run time as one immutable value. These include
 * the backend root and web addresses, timeouts, a map placeholder box and fallback centre, search
 * distances and radius choices, paging and autocomplete limits, allowed locales, the password rule
 * and the disclaimer text. An AppConfigurationProvider returns it, and the hard-coded provider
 * builds a single static instance. The struct checks nothing, so any range or consistency between
 * values is up to whoever builds it.
 */
namespace MelteZo.Model;

/// <summary>
/// The app's remote settings: backend root, timeouts, map defaults, search limits and rules.
/// </summary>
public readonly struct AppConfiguration
{
    /// <summary>
    /// The unit is in each name's suffix: Km is kilometres, M is metres, S is seconds and Ms is
    /// milliseconds. Because units are mixed, a 10 km default distance and a 10000 m station search
    /// radius describe the same distance.
    /// </summary>
    public int DefaultServiceStationSearchDistanceKm { get; }
    public string TwoLetterIsoFallbackLanguageName { get; }
    public double ApiCallTimeoutS { get; }
    public string VeltalixApiRoot { get; }
    public string PasswordRegEx { get; }
    public int NumberOfTransactionsInPage { get; }
    public int SelectedCardDelayMs { get; }
    public string PrivacyUri { get; }
    public int ServiceStationsSearchRadiusM { get; }
    /// <summary>
    /// The four MapPlaceholder values are the latitudes and longitudes of the bottom-left and
    /// top-right corners of one box, while FallbackMapCenter is a single point.
    /// </summary>
    public double MapPlaceholderBottomLeftLatitude { get; }
    public double MapPlaceholderBottomLeftLongitude { get; }
    public double MapPlaceholderTopRightLatitude { get; }
    public double MapPlaceholderTopRightLongitude { get; }
    public double FallbackMapCenterLatitude { get; }
    public double FallbackMapCenterLongitude { get; }
    public int GpsTimeoutS { get; }
    public int DefaultMapRadiusM { get; }
    public int MaxNumberOfServiceStationsInHomePage { get; }
    public int SearchInThisAreaTriggerDistanceM { get; }
    public int MaxAutocompleteServiceStations { get; }
    public int MaxDateHumanizerDaysOffset { get; }
    /// <summary>
    /// Both radius arrays are stored as the arrays passed in, not as copies, so the readonly struct
    /// does not stop their elements from being changed through another reference to them.
    /// </summary>
    public int[] SearchRadiusesKm { get; }
    public int[] DirectionRadiusesKm { get; }
    public int ObsoletePricePastDays { get; }
    public string[] AllowedLocales { get; }
    public int AddressSearchTriggerTimeMs { get; }
    public int AddressSearchTriggerMinLength { get; }
    public int AddressSearchTimeoutMs { get; }
    public int PinDisplaySelfDestructionTimerMs { get; }
    public string DisclaimerMessage { get; }
    public string WebPagesBaseUri { get; }

    /// <summary>
    /// Takes thirty-one positional parameters in the same order as the properties. Several
    /// neighbours share a type, such as the four placeholder coordinates, so passing the arguments
    /// by name is what keeps two of them from being swapped unnoticed.
    /// </summary>
    public AppConfiguration(int defaultServiceStationSearchDistanceKm, string twoLetterIsoFallbackLanguageName,
        double apiCallTimeoutS, string veltalixApiRoot, string passwordRegEx, int numberOfTransactionsInPage,
        int selectedCardDelayMs, string privacyUri, int serviceStationsSearchRadiusM,
        double mapPlaceholderBottomLeftLatitude, double mapPlaceholderBottomLeftLongitude,
        double mapPlaceholderTopRightLatitude, double mapPlaceholderTopRightLongitude,
        double fallbackMapCenterLatitude, double fallbackMapCenterLongitude, int gpsTimeoutS, int defaultMapRadiusM,
        int maxNumberOfServiceStationsInHomePage, int searchInThisAreaTriggerDistanceM,
        int maxAutocompleteServiceStations, int maxDateHumanizerDaysOffset, int[] searchRadiusesKm,
        int[] directionRadiusesKm, int obsoletePricePastDays, string[] allowedLocales,
        int addressSearchTriggerTimeMs, int addressSearchTriggerMinLength, int addressSearchTimeoutMs,
        int pinDisplaySelfDestructionTimerMs, string disclaimerMessage, string webPagesBaseUri)
    {
        DefaultServiceStationSearchDistanceKm = defaultServiceStationSearchDistanceKm;
        TwoLetterIsoFallbackLanguageName = twoLetterIsoFallbackLanguageName;
        ApiCallTimeoutS = apiCallTimeoutS;
        VeltalixApiRoot = veltalixApiRoot;
        PasswordRegEx = passwordRegEx;
        NumberOfTransactionsInPage = numberOfTransactionsInPage;
        SelectedCardDelayMs = selectedCardDelayMs;
        PrivacyUri = privacyUri;
        ServiceStationsSearchRadiusM = serviceStationsSearchRadiusM;
        MapPlaceholderBottomLeftLatitude = mapPlaceholderBottomLeftLatitude;
        MapPlaceholderBottomLeftLongitude = mapPlaceholderBottomLeftLongitude;
        MapPlaceholderTopRightLatitude = mapPlaceholderTopRightLatitude;
        MapPlaceholderTopRightLongitude = mapPlaceholderTopRightLongitude;
        FallbackMapCenterLatitude = fallbackMapCenterLatitude;
        FallbackMapCenterLongitude = fallbackMapCenterLongitude;
        GpsTimeoutS = gpsTimeoutS;
        DefaultMapRadiusM = defaultMapRadiusM;
        MaxNumberOfServiceStationsInHomePage = maxNumberOfServiceStationsInHomePage;
        SearchInThisAreaTriggerDistanceM = searchInThisAreaTriggerDistanceM;
        MaxAutocompleteServiceStations = maxAutocompleteServiceStations;
        MaxDateHumanizerDaysOffset = maxDateHumanizerDaysOffset;
        SearchRadiusesKm = searchRadiusesKm;
        DirectionRadiusesKm = directionRadiusesKm;
        ObsoletePricePastDays = obsoletePricePastDays;
        AllowedLocales = allowedLocales;
        AddressSearchTriggerTimeMs = addressSearchTriggerTimeMs;
        AddressSearchTriggerMinLength = addressSearchTriggerMinLength;
        AddressSearchTimeoutMs = addressSearchTimeoutMs;
        PinDisplaySelfDestructionTimerMs = pinDisplaySelfDestructionTimerMs;
        DisclaimerMessage = disclaimerMessage;
        WebPagesBaseUri = webPagesBaseUri;
    }
}
