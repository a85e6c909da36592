/*
 * Android implementation that always reports zero safe-area insets and no notch.
 */
using MelteZo.Service.Core;
using MelteZo.Model;

namespace MelteZo.Platforms.Android.Service;

public class SafeAreaInsetsInfoAndroid: SafeAreaInsetsInfo
{
    public SafeAreaInsets GetSafeAreaInsetsInfo()
    {
        return new SafeAreaInsets(0);
    }

    public bool DeviceHasNotch => false;
}
