namespace MelteZo;

/// <summary>
/// Keys read by map setup; the iOS one has no use on Android.
/// </summary>
public class Variables
{
    public const string GOOGLE_MAPS_ANDROID_API_KEY = "YOUR_GOOGLE_MAPS_API_KEY";
    public const string GOOGLE_MAPS_IOS_API_KEY = "YOUR_GOOGLE_MAPS_API_KEY";

    /// <summary>
    /// Addresses of the services the app calls; a preference of the same name, when set, takes the
    /// place of the address written here.
    /// </summary>
    public static string RemoteConfigurationUri =>
        Preferences.Get(nameof(RemoteConfigurationUri), "https://YOUR_REMOTE_CONFIGURATION_HOST/configuration");

    public static string WebPagesBaseUri => Preferences.Get(nameof(WebPagesBaseUri), "https://YOUR_WEB_PAGES_HOST/");

    public static string GoogleMapsApiRoot => Preferences.Get(nameof(GoogleMapsApiRoot), "https://maps.googleapis.com/maps/api");
}
