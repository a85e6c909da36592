// Stands in for Maui.GoogleMaps.Android.PlatformConfig (package Maui.GoogleMaps, Android part): the
// Android map settings handed to the maps initialisation.
namespace Maui.GoogleMaps.Android;

public class PlatformConfig
{
}
