// Stands in for Maui.MauiGoogleMaps (package Maui.GoogleMaps, Android part): the maps library's
// start on an activity. It records that it ran, with what.
using Maui.GoogleMaps.Android;

namespace Maui;

public static class MauiGoogleMaps
{
    public static bool IsInitialized { get; private set; }

    public static PlatformConfig? Config { get; private set; }

    public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle? bundle, PlatformConfig? config = null)
    {
        Config = config;
        IsInitialized = true;
    }
}
