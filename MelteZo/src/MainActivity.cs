using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Autofac;
using MelteZo.Platforms.Android.Ioc;
using UrbanAirship;
using Build = Android.OS.Build;
using IContainer = Autofac.IContainer;
using Context = Android.Content.Context;
using UiModeManager = Android.App.UiModeManager;

namespace MelteZo;

[Activity(
    Label = "@string/app_name",
    Icon = "@mipmap/icon",
    Theme = "@style/Maui.SplashTheme",
    MainLauncher = true,
    LaunchMode = LaunchMode.SingleTop,
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    private IContainer? _container;

    public static MainActivity Instance { get; private set; }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        // The current activity from the start, as the app's window and the services that read it
        // are created in base.OnCreate.
        Instance = this;

        // Enforce Autopilot takeoff
        if (ApplicationContext is not null)
        {
            // Airship takeoff runs before base.OnCreate so push is ready before the MAUI app
            // starts.
            SampleAutopilot.AutomaticTakeOff(ApplicationContext);
        }

        base.OnCreate(savedInstanceState);

        // Night mode is turned off for AppCompat; from Android 12 (S) the system UI mode manager
        // is told too, so both stay light.
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

        if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
        {
            var uiModeManager = (UiModeManager)GetSystemService(UiModeService);
            uiModeManager.SetApplicationNightMode((int)UiNightMode.No);
        }

        Window?.SetStatusBarColor(Android.Graphics.Color.White);

        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
        {
            // lets us set the text and icons dark for a light status bar
            Window!.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)Android.Views.SystemUiFlags.LightStatusBar;
        }

        if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
        {
            // Default cutout mode keeps content out of the display cutout area on Android 9 (P)
            // and later.
            Window!.Attributes.LayoutInDisplayCutoutMode = Android.Views.LayoutInDisplayCutoutMode.Default;
        }

        // This builds a second container apart from the one MauiProgram configures; the result is
        // only kept in the field.
        _container = InitializeContainer();

#if ANDROID
        Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
#endif
    }

    private IContainer InitializeContainer()
    {
        var autofacBuilder = new ContainerBuilder();

        var container = new AndroidContainer(() => this);
        container.Build(autofacBuilder);

        IContainer buildContainer = autofacBuilder.Build();

        return buildContainer;
    }
}
