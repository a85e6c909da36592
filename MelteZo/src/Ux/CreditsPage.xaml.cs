/*
 * Shows the app's credits as a wizard step by loading an HTML file embedded in the assembly into a
 * WebView. The file is chosen by the provider's language, then its fallback language, together
 * with the current platform. Configure must run before the page first appears, because Initialize
 * loads nothing without a LocaleProvider. Links starting with "http" are opened in the system
 * browser instead of inside the WebView. On iOS, when no top safe-area inset is reported, a fixed
 * top padding is added instead.
 */
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using NGettext;

namespace MelteZo.Ux;

public partial class CreditsPage : WizardStep, LocalizableElement
{
    public CreditsPage()
    {
        InitializeComponent();
    }
    
    public void ApplyLocalization(ICatalog catalog)
    {
        PageTitle.Text = catalog.GetString("Credits");
    }
    
    private void SetPagePadding()
    {
        // Only iOS gets the extra padding; other platforms keep whatever padding the XAML sets.
        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {
            return;
        }
		
        // A nonzero top inset means no padding is added here; with no insets configured, or a top
        // inset of 0, the 20-unit top padding is applied.
        if (SafeAreaInsetsInfo != null && SafeAreaInsetsInfo.GetSafeAreaInsetsInfo().Top > 0)
        {
            return;
        }

        Padding = new Thickness(0, 20, 0, 0);
    }

    private void HandleBackTapped(object sender, EventArgs e)
    {
        // Does nothing if Configure was never called; the page passes itself and false to the
        // callback.
        ActOnBack?.Invoke(this, false);
    }
    
    private Action<AbsoluteLayout, bool>? _actOnBack;
    private Action<AbsoluteLayout, bool>? ActOnBack
    {
        get => _actOnBack;
        set
        {
            // Equal values skip both the assignment and the change notification; the other wrapped
            // fields below work the same way.
            if (Equals(_actOnBack, value)) return;
            _actOnBack = value;
            OnPropertyChanged();
        }
    }
    
    private SafeAreaInsetsInfo? _safeAreaInsetsInfo;
    private SafeAreaInsetsInfo? SafeAreaInsetsInfo
    {
        get => _safeAreaInsetsInfo;
        set
        {
            if (Equals(_safeAreaInsetsInfo, value)) return;
            _safeAreaInsetsInfo = value;
            OnPropertyChanged();
        }
    }
    
    private BaseUrl? _baseUrl;
    private BaseUrl? BaseUrl
    {
        get => _baseUrl;
        set
        {
            if (Equals(_baseUrl, value)) return;
            _baseUrl = value;
            OnPropertyChanged();
        }
    }

    private bool _wasInitialized;
    private bool WasInitialized
    {
        get => _wasInitialized;
        set
        {
            if (_wasInitialized == value) return;
            _wasInitialized = value;
            OnPropertyChanged();
        }
    }
    
    private LocaleProvider? _localeProvider;
    private LocaleProvider? LocaleProvider
    {
        get => _localeProvider;
        set
        {
            if (Equals(_localeProvider, value)) return;
            _localeProvider = value;
            OnPropertyChanged();
        }
    }
    
    public void Configure(
        BaseUrl baseUrl,
        Action<AbsoluteLayout, bool> actOnBack,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        LocaleProvider localeProvider
    )
    {
        ActOnBack = actOnBack;
        SafeAreaInsetsInfo = safeAreaInsetsInfo;
        BaseUrl = baseUrl;
        LocaleProvider = localeProvider;

        // A URL starting with "http", which includes "https", is cancelled in the WebView and
        // handed to the browser; the match is case-sensitive, and other URLs load normally.
        WebView.Navigating += (_, e) =>
        {
            if (e.Url.StartsWith("http", StringComparison.InvariantCulture)) {
                try {
                    // The returned task is discarded, so the catch only sees exceptions thrown
                    // before it returns, such as a malformed URL rejected by the Uri constructor.
                    _ = Browser.OpenAsync(new Uri(e.Url));
                } catch (Exception) {
                    // An unexpected error occurred. No browser may be installed on the device.
                }
                e.Cancel = true;
            }
        };
    }

    public async Task Initialize()
    {
        if (!WasInitialized)
        {
            // The flag is set before any await, so a second appearance during loading starts no
            // new load; it also stays set when LocaleProvider is null, so no later retry happens.
            WasInitialized = true;

            if (LocaleProvider != null)
            {
                var lang = await LocaleProvider.GetTwoLetterIsoLanguageName();
                var langFallback = await LocaleProvider.GetTwoLetterIsoFallbackLanguageName();
                // For example, DevicePlatform.iOS becomes "ios" here.
                var platform = DeviceInfo.Platform.ToString().ToLower();
                // Language "EN" on Android gives "MelteZo.i18n.Credits_en_android.html". Resource
                // names must match in case.
                string fileName = $"MelteZo.i18n.Credits_{lang.ToLower()}_{platform.ToLower()}.html";
                
                // Obtiene el recurso Embedded en el ensamblado de la app.
                var creditsStream = GetType().Assembly.GetManifestResourceStream(fileName);

                // The fallback uses the same platform suffix; if neither resource exists, the
                // WebView keeps its current source.
                if (creditsStream == null) {
                    fileName = $"MelteZo.i18n.Credits_{langFallback.ToLower()}_{platform.ToLower()}.html";
                    creditsStream = GetType().Assembly.GetManifestResourceStream(fileName);
                }

                if (creditsStream != null) {
                    // Lee el archivo HTML
                    var htmlString = await new StreamReader(creditsStream).ReadToEndAsync();
                
                    await creditsStream.DisposeAsync();
                
                    // Configura HTML en el WebView
                    var source = new HtmlWebViewSource { Html = htmlString };
                
                    WebView.Source = source;
                }
            }
        }
    }
    
    /// <summary>
    /// Content is loaded before padding is set; because the method is async void, an exception from
    /// Initialize cannot be awaited or caught by the caller.
    /// </summary>
    public override async void OnAppearing() {
        await Initialize();
        SetPagePadding();
    }

    public override void OnDisappearing() {}
}
