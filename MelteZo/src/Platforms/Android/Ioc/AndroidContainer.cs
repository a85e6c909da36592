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
    private Func<Activity> Activity { get; }

    public AndroidContainer(Func<Activity> activity)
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

        // Status bar info and the keyboard listener are built once, at their first resolve, around
        // the activity then current, and reused for every resolve.
        builder.Register(_ => new StatusBarInfoAndroid(Activity())).As<StatusBarInfo>().SingleInstance();
        builder.RegisterType<SafeAreaInsetsInfoAndroid>().As<SafeAreaInsetsInfo>();
        builder.Register(_ => new KeyboardListenerAndroid(Activity())).As<KeyboardListener>().SingleInstance();
        builder.RegisterType<SystemAppLevelSettingsAndroid>().As<SystemAppLevelSettings>();
        builder.RegisterType<BaseUrlAndroid>().As<BaseUrl>().SingleInstance();
        builder.RegisterType<MessengerPopup>().As<Messenger>().SingleInstance();
    }
}
