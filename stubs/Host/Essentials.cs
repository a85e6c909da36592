// Stands in for the device's share of MAUI Essentials, which throw on plain net10.0: preferences
// kept in a file, an Android device with a phone display, a location and a location permission
// from the host's settings, and launchers (browser, maps, e-mail, phone dialer, clipboard) that
// record and print what they were asked to open.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace Host;

/// <summary>
/// Preferences in one JSON file, by shared name and key.
/// </summary>
public sealed class FilePreferences(string path) : IPreferences
{
    private readonly object _lock = new();

    public bool ContainsKey(string key, string? sharedName) => Read()[Name(key, sharedName)] != null;

    public void Remove(string key, string? sharedName) => Write(all => all.Remove(Name(key, sharedName)));

    public void Clear(string? sharedName) => Write(all =>
    {
        foreach (var key in all.Select(p => p.Key).Where(k => k.StartsWith($"{sharedName}/")).ToList())
            all.Remove(key);
    });

    /// <summary>
    /// Any value System.Text.Json can serialize is stored, whereas MAUI Preferences accept only
    /// primitive types, strings and dates and throw NotSupportedException for others.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName) =>
        Write(all => all[Name(key, sharedName)] = JsonSerializer.SerializeToNode(value));

    public T Get<T>(string key, T defaultValue, string? sharedName)
    {
        var value = Read()[Name(key, sharedName)];
        return value == null ? defaultValue : value.Deserialize<T>()!;
    }

    private static string Name(string key, string? sharedName) => $"{sharedName}/{key}";

    private JsonObject Read()
    {
        lock (_lock)
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))!.AsObject() : new JsonObject();
    }

    private void Write(Action<JsonObject> change)
    {
        lock (_lock)
        {
            var all = Read();
            change(all);
            File.WriteAllText(path, all.ToJsonString());
        }
    }
}

public sealed class AndroidPhone : IDeviceInfo, IDeviceDisplay
{
    public string Model => "Phone";
    public string Manufacturer => "Host";
    public string Name => "Host phone";
    public string VersionString => "16";
    public Version Version => new(16, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    public bool KeepScreenOn { get; set; }
    /// <summary>
    /// The display is fixed at 1080 by 2340 in portrait and the change event below never fires,
    /// whereas MAUI raises it when the display changes, such as on rotation.
    /// </summary>
    public DisplayInfo MainDisplayInfo => new(1080, 2340, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

/// <summary>
/// The device's location from the host settings; without one, locating fails as with location off.
/// </summary>
public sealed class SettingGeolocation(Location? location) : IGeolocation
{
    public bool IsListeningForeground => false;
    public bool IsEnabled => location != null;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged { add { } remove { } }
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed { add { } remove { } }

    public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(location);

    /// <summary>
    /// The request's accuracy and timeout and the token are ignored; the one configured location
    /// comes back at once.
    /// </summary>
    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) =>
        location == null ? throw new FeatureNotEnabledException("Location is off.") : Task.FromResult<Location?>(location);

    /// <summary>
    /// Listening never starts and LocationChanged never fires, whereas MAUI's foreground listener
    /// reports position updates.
    /// </summary>
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);

    public void StopListeningForeground()
    {
    }
}

/// <summary>
/// The apps the app hands over to: each request is recorded in Opened and printed.
/// </summary>
public sealed class Launchers : IBrowser, IMap, IEmail, IPhoneDialer, IClipboard
{
    public List<string> Opened { get; } = new();

    private string? _clipboard;

    public bool IsComposeSupported => true;
    public bool IsSupported => true;
    public bool HasText => _clipboard != null;
    public event EventHandler<EventArgs>? ClipboardContentChanged;

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Record($"browser {uri}", true);

    public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
        Record($"maps {latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)} {options?.Name}", true);

    public Task OpenAsync(Placemark placemark, MapLaunchOptions options) => Record($"maps {placemark} {options?.Name}", true);

    public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
        Record($"maps {latitude},{longitude} {options?.Name}", true);

    public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) => Record($"maps {placemark} {options?.Name}", true);

    public Task ComposeAsync(EmailMessage? message) =>
        Record($"e-mail to {string.Join(",", message?.To ?? [])} subject {message?.Subject}", true);

    public void Open(string number) => Record($"phone {number}", true);

    public Task SetTextAsync(string? text)
    {
        _clipboard = text;
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Record($"clipboard {text}", true);
    }

    public Task<string?> GetTextAsync() => Task.FromResult(_clipboard);

    private Task<bool> Record(string request, bool result)
    {
        lock (Opened)
            Opened.Add(request);
        Console.WriteLine($"[opened] {request}");
        return Task.FromResult(result);
    }
}
