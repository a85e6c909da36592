/*
 * Reports the safe-area insets and whether the device has a notch.
 */
using MelteZo.Model;
using System;

namespace MelteZo.Service.Core;

public interface SafeAreaInsetsInfo
{
    SafeAreaInsets GetSafeAreaInsetsInfo();

    Boolean DeviceHasNotch { get; }
}
