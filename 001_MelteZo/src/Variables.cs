namespace MelteZo;

/// <summary>
/// Keys read by map setup; the iOS one has no use on Android.
/// </summary>
public class Variables
{
    public const string GOOGLE_MAPS_ANDROID_API_KEY = "YOUR_GOOGLE_MAPS_API_KEY";
    public const string GOOGLE_MAPS_IOS_API_KEY = "YOUR_GOOGLE_MAPS_API_KEY";
}
