// Stands in for an Android phone running the app: sets what the device gives the app (main thread
// and dispatcher, MAUI Essentials, location permission, biometric sensor), then creates
// MainApplication and MainActivity and runs their OnCreate in Android's order. Reads back what the
// foremost screen shows.
using System.Globalization;
using System.Reflection;
using Android.App;
using Android.Runtime;
using HarmonyLib;
using MelteZo;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using VueSharp;

namespace Host;

public sealed class PhoneSettings
{
    public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "meltezo-host");
    public string Language { get; set; } = "it-IT";
    public string RemoteConfigurationUri { get; set; } = "http://127.0.0.1:5080/configuration";
    public string WebPagesBaseUri { get; set; } = "http://127.0.0.1:5080/web/";
    public string GoogleMapsApiRoot { get; set; } = "http://127.0.0.1:5090/maps/api";
    /// <summary>
    /// The device's position; null means location is off.
    /// </summary>
    public Location? Location { get; set; } = new(45.4642, 9.1900);
    public bool IsLocationPermissionGranted { get; set; } = true;
    /// <summary>
    /// none, fingerprint or face.
    /// </summary>
    public string Biometry { get; set; } = "none";
}

public sealed class Phone
{
    private static bool _isLocationPermissionGranted;

    private Phone(PhoneSettings settings)
    {
        Settings = settings;
    }

    public PhoneSettings Settings { get; }
    public MainLooper Looper { get; } = new();
    public Launchers Launchers { get; } = new();
    public IServiceProvider Services => MauiApplication.Current.Services;
    public MainActivity Activity { get; private set; } = null!;
    public Component Foremost => ((Router)Services.GetService(typeof(Router))!).ForemostComponent;

    public static async Task<Phone> Start(PhoneSettings settings)
    {
        var phone = new Phone(settings);
        phone.SetDevice();

        var instrumentation = new Instrumentation();
        await phone.Looper.Run(() =>
        {
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            instrumentation.CallApplicationOnCreate(application);
            phone.Activity = new MainActivity();
            instrumentation.CallActivityOnCreate(phone.Activity, null);
        });
        await phone.Settle();

        return phone;
    }

    /// <summary>
    /// The app comes back to the foreground.
    /// </summary>
    public async Task Resume()
    {
        await Looper.Run(() => new Instrumentation().CallActivityOnResume(Activity));
        await Settle();
    }

    public Task Settle() => Looper.WaitUntilIdle(TimeSpan.FromMilliseconds(800), TimeSpan.FromSeconds(30));

    /// <summary>
    /// The foremost component, the title of its page and the texts visible on it (a web page by its
    /// address), one a line.
    /// </summary>
    public Task<string> DescribeScreen() => Looper.Run(() =>
    {
        var component = Foremost;
        var lines = new List<string> { $"Component: {component?.GetType().Name}" };
        if (component?.OwnLayout is Page page)
            lines.Add($"Title: {page.Title}");
        lines.AddRange(VisibleTexts(component?.OwnLayout).Select(text => $"  {text}"));
        return Task.FromResult(string.Join(Environment.NewLine, lines));
    });

    /// <summary>
    /// What the app reported to the push and analytics services of the device (their stand-ins
    /// keep it): Airship's custom events, attributes and tags, and App Center's analytics events.
    /// </summary>
    public static string DescribeReports()
    {
        var airship = AirshipDotNet.Airship.Instance;
        var lines = new List<string>();
        lines.AddRange(airship.CustomEvents.Select(e =>
            $"[airship] event {e.EventName} {string.Join(" ", e.Properties.Select(p => $"{p.Key}={p.Value}"))}".TrimEnd()));
        lines.AddRange(airship.ChannelAttributes.Select(a => $"[airship] attribute {a.Key}={a.Value}"));
        lines.AddRange(airship.ChannelTagGroups.Select(g => $"[airship] channel tags {g.Key}: {string.Join(",", g.Value)}"));
        lines.AddRange(airship.ContactTagGroups.Select(g => $"[airship] contact tags {g.Key}: {string.Join(",", g.Value)}"));
        lines.AddRange(Microsoft.AppCenter.Analytics.Analytics.TrackedEvents.Select(e =>
            $"[analytics] {e.Name} {string.Join(" ", e.Properties.Select(p => $"{p.Key}={p.Value}"))}".TrimEnd()));
        return string.Join(Environment.NewLine, lines);
    }

    public static IEnumerable<string> VisibleTexts(IVisualTreeElement? element)
    {
        if (element is VisualElement { IsVisible: false } || element == null)
            yield break;

        var text = element switch
        {
            Label label => label.FormattedText?.ToString() ?? label.Text,
            Button button => button.Text,
            Entry entry => string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text,
            WebView { Source: UrlWebViewSource page } => $"[web page] {page.Url}",
            _ => null
        };
        if (!string.IsNullOrWhiteSpace(text))
            yield return text.Trim();

        foreach (var child in element.GetVisualChildren())
            foreach (var childText in VisibleTexts(child))
                yield return childText;

        // A list draws its rows from its items and template only on a platform; here they are
        // built the same way to be read.
        foreach (var row in Rows(element))
            foreach (var rowText in VisibleTexts(row))
                yield return rowText;
    }

    /// <summary>
    /// The rows a ListView or CollectionView shows: a ListView's header view, then its template's
    /// content for each item.
    /// </summary>
    public static IEnumerable<View> Rows(IVisualTreeElement element)
    {
        if (element is ListView { Header: View header })
            yield return header;

        var (items, template) = element switch
        {
            ListView list => (list.ItemsSource, list.ItemTemplate),
            ItemsView itemsView => (itemsView.ItemsSource, itemsView.ItemTemplate),
            _ => (null, null)
        };
        if (items == null || template == null)
            yield break;

        foreach (var item in items)
        {
            var content = CreateRow(template, item, (BindableObject)element);
            var view = content is ViewCell cell ? cell.View : content as View;
            if (view == null)
                continue;
            view.BindingContext = item;
            yield return view;
        }
    }

    /// <summary>
    /// What a list's template makes for one of its items: a cell for a ListView, a view otherwise.
    /// </summary>
    public static object CreateRow(DataTemplate template, object item, BindableObject list) =>
        (template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template).CreateContent();

    private void SetDevice()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(Settings.Language);
        Directory.CreateDirectory(Settings.DataFolder);

        DispatcherProvider.SetCurrent(Looper);
        SetInternal(typeof(MainThread), "SetCustomImplementation",
            (Func<bool>)(() => Looper.IsMainThread), (Action<Action>)(action => Looper.Dispatch(action)));

        var device = new AndroidPhone();
        SetInternal(typeof(Microsoft.Maui.Storage.Preferences), "SetDefault",
            new FilePreferences(Path.Combine(Settings.DataFolder, "preferences.json")));
        SetInternal(typeof(Microsoft.Maui.Devices.DeviceInfo), "SetCurrent", device);
        SetInternal(typeof(Microsoft.Maui.Devices.DeviceDisplay), "SetCurrent", device);
        SetInternal(typeof(Geolocation), "SetDefault", new SettingGeolocation(Settings.Location));
        foreach (var launcher in new[] { typeof(Browser), typeof(Microsoft.Maui.ApplicationModel.Map),
                     typeof(Microsoft.Maui.ApplicationModel.Communication.Email),
                     typeof(Microsoft.Maui.ApplicationModel.Communication.PhoneDialer),
                     typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard) })
            SetInternal(launcher, "SetDefault", Launchers);

        // The addresses of the services the app calls, as the app reads them.
        Microsoft.Maui.Storage.Preferences.Set(nameof(Variables.RemoteConfigurationUri), Settings.RemoteConfigurationUri);
        Microsoft.Maui.Storage.Preferences.Set(nameof(Variables.WebPagesBaseUri), Settings.WebPagesBaseUri);
        Microsoft.Maui.Storage.Preferences.Set(nameof(Variables.GoogleMapsApiRoot), Settings.GoogleMapsApiRoot);

        _isLocationPermissionGranted = Settings.IsLocationPermissionGranted;
        PatchPermissions();
        GeolocatorPlugin.CrossGeolocator.GeolocationEnabled = Settings.Location != null;

        CrossFingerprint.Availability = Settings.Biometry == "none" ? FingerprintAvailability.NoSensor : FingerprintAvailability.Available;
        CrossFingerprint.SupportedAuthenticationType = Settings.Biometry switch
        {
            "fingerprint" => AuthenticationType.Fingerprint,
            "face" => AuthenticationType.Face,
            _ => AuthenticationType.None
        };
    }

    private static void SetInternal(Type type, string method, params object[] arguments) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, arguments);

    private static readonly Lazy<bool> PermissionsPatched = new(() =>
    {
        // MAUI's permissions have no platform on net10.0 and no setter; the patch answers as the
        // device would, from the host's setting.
        var harmony = new Harmony("host.permissions");
        var permission = typeof(Permissions.BasePlatformPermission);
        harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.CheckStatusAsync)),
            prefix: new HarmonyMethod(typeof(Phone).GetMethod(nameof(AnswerPermission), BindingFlags.Static | BindingFlags.NonPublic)));
        harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.RequestAsync)),
            prefix: new HarmonyMethod(typeof(Phone).GetMethod(nameof(AnswerPermission), BindingFlags.Static | BindingFlags.NonPublic)));
        harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.ShouldShowRationale)),
            prefix: new HarmonyMethod(typeof(Phone).GetMethod(nameof(AnswerRationale), BindingFlags.Static | BindingFlags.NonPublic)));
        return true;
    });

    private static void PatchPermissions() => _ = PermissionsPatched.Value;

    private static bool AnswerPermission(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(_isLocationPermissionGranted ? PermissionStatus.Granted : PermissionStatus.Denied);
        return false;
    }

    private static bool AnswerRationale(ref bool __result)
    {
        __result = false;
        return false;
    }
}
