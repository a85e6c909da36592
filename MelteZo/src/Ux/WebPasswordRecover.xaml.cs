/*
 * Wizard step that shows a password-recovery web page in a WebView. Configure stores the page
 * address and two callbacks, and OnAppearing loads that address. Configure must therefore run
 * before the step appears, or the view gets a null or outdated source. Every WebView navigation
 * reports its URL to the navigating callback. A back tap calls the other callback with this step
 * and false.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls.Xaml;
using NGettext;

namespace MelteZo.Ux;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WebPasswordRecover : WizardStep, LocalizableElement
{
    private Action<AbsoluteLayout, bool> _actOnBackOrSubmit;
    private Action<string> _actOnNavigating;
    private string _recoverPage;

    private string RecoverPage
    {
        get => _recoverPage;
        set
        {
            // Ordinal comparison: an identical address raises no notification, but one differing
            // only in letter case does.
            if (string.Equals(_recoverPage, value, StringComparison.Ordinal))
            {
                return;
            }

            _recoverPage = value;
            OnPropertyChanged();
        }
    }

    private Action<AbsoluteLayout, bool> ActOnBackOrSubmit
    {
        get => _actOnBackOrSubmit; set
        {
            if (Equals(_actOnBackOrSubmit, value))
            {
                return;
            }

            _actOnBackOrSubmit = value;
            OnPropertyChanged();
        }
    }
    private Action<string> ActOnNavigating
    {
        get => _actOnNavigating; set
        {
            if (Equals(_actOnNavigating, value))
            {
                return;
            }

            _actOnNavigating = value;
            OnPropertyChanged();
        }
    }
    public WebPasswordRecover()
    {
        InitializeComponent();
    }

    public override void OnAppearing()
    {
        // The source is set again each time the step appears, so it always uses the address from
        // the most recent Configure.
        RecoverWebView.Source = RecoverPage;
    }

    public override void OnDisappearing()
    {

    }

    public void ApplyLocalization(ICatalog catalog)
    {
       
    }

    /// <summary>
    /// Nothing is validated here. A null callback leaves the matching navigation or tap silently
    /// ignored.
    /// </summary>
    public void Configure(string recoverPage, Action<string> actOnNavigating, Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        RecoverPage = recoverPage;
        ActOnNavigating = actOnNavigating;
        ActOnBackOrSubmit = actOnSubmitOrBack;
    }

    public void Initialize()
    {

    }

    private void HandleNavigating(object sender, WebNavigatingEventArgs e)
    {
        // The callback receives only the URL, not the event arguments, so it cannot cancel the
        // navigation.
        ActOnNavigating?.Invoke(e.Url);
    }

    private void HandleBackTapped(object sender, EventArgs e)
    {
        // False here, as opposed to true in PasswordRecoverSuccess, lets a shared callback know
        // the tap came from this step.
        ActOnBackOrSubmit?.Invoke(this, false);
    }
}
