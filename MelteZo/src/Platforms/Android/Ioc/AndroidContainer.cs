using MelteZo.Ioc;
using MelteZo.Service;
using MelteZo.Platforms.Android.Service;
using MelteZo.Service.Core;
using Autofac;
using Activity = Android.App.Activity;
using MelteZo.Platforms.Android.Service.Keyboard;

namespace MelteZo.Platforms.Android.Ioc;

public class AndroidContainer : SharedContainer
{
    private Activity Activity { get; }

    public AndroidContainer(Activity activity)
    {
        Activity = activity;
    }

    /// <summary>
    /// Base registrations come first. In Autofac the last registration for a service wins, so these
    /// Android ones override shared ones.
    /// </summary>
    protected override void BuildInternal(ContainerBuilder builder)
    {
        base.BuildInternal(builder);

        // Status bar info and the keyboard listener are built once around this activity and reused
        // for every resolve.
        var statusBarInfo = new StatusBarInfoAndroid(Activity);
        builder.RegisterInstance(statusBarInfo).As<StatusBarInfo>();
        builder.RegisterType<SafeAreaInsetsInfoAndroid>().As<SafeAreaInsetsInfo>();
        var keyboardListener = new KeyboardListenerAndroid(Activity);
        builder.RegisterInstance(keyboardListener).As<KeyboardListener>();
        builder.RegisterType<SystemAppLevelSettingsAndroid>().As<SystemAppLevelSettings>();
        builder.RegisterType<BaseUrlAndroid>().As<BaseUrl>().SingleInstance();
        builder.RegisterType<MessengerPopup>().As<Messenger>().SingleInstance();
    }
}
