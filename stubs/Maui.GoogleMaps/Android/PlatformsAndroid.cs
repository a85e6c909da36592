// Stands in for the namespace Maui.GoogleMaps.Platforms.Android (package Maui.GoogleMaps, Android
// part), which the app's map handler imports without naming any of its types.
namespace Maui.GoogleMaps.Platforms.Android;

internal static class PlatformsAndroidNamespace
{
}
