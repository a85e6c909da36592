/*
 * Shows a signup web page in a web view and passes the on/off state of each agreement as query
 * parameters. Configure stores the page address and two callbacks. OnAppearing builds the query
 * from the agreements in the binding context and sets the web view source. Navigation events pass
 * the target URL to one callback, and a back tap calls the other. Configure must run before the
 * step appears, or OnAppearing leaves the web view unchanged.
 */
using Microsoft.Maui.Controls.Xaml;
using NGettext;

namespace MelteZo.Ux;

public partial class WebSignup : WizardStep, Model.Core.LocalizableElement {
    private Action<AbsoluteLayout, bool> actOnBackOrSubmit;
    private Action<string> actOnNavigating;
    private string signupPage;

    public WebSignup() {
        InitializeComponent();
    }

    private Action<AbsoluteLayout, bool> ActOnBackOrSubmit {
        get => actOnBackOrSubmit;
        set {
            // Setters return early on an equal value, so OnPropertyChanged fires only on a real
            // change.
            if (Equals(actOnBackOrSubmit, value)) {
                return;
            }

            actOnBackOrSubmit = value;
            OnPropertyChanged();
        }
    }

    private Action<string> ActOnNavigating {
        get => actOnNavigating;
        set {
            if (Equals(actOnNavigating, value)) {
                return;
            }

            actOnNavigating = value;
            OnPropertyChanged();
        }
    }

    private string SignupPage {
        get => signupPage;
        set {
            if (string.Equals(signupPage, value, StringComparison.Ordinal)) {
                return;
            }

            signupPage = value;
            OnPropertyChanged();
        }
    }

    public override void OnAppearing() {
        if (SignupPage == null) {
            return;
        }

        // If the binding context is not a WebSignupWizardPage.Context, this is null and the source
        // is left as it was.
        var agreements = (BindingContext as WebSignupWizardPage.Context)?.Agreements;
        if (agreements == null) {
            return;
        }

        var queryString = string.Empty;
        var separator = string.Empty;
        foreach (var abstractAgreement in agreements) {
            if (abstractAgreement is Model.DisplayAgreement agreement) {
                // A null IsOn is sent as "false". bool.ToString gives "True", which is lowered
                // here.
                var isOnText = agreement.IsOn.HasValue ? agreement.IsOn.Value.ToString().ToLower() : "false";

                // Agreements a (on) and b (null) give "a=true&b=false". Items that are not
                // DisplayAgreement are skipped.
                queryString += $"{separator}{agreement.Id}={isOnText}";
                separator = @"&";
            }
        }

        // "?" is appended even if no agreement matched, so the result can end in a bare "?".
        SignupWebView.Source = SignupPage + @"?" + queryString;
    }

    public override void OnDisappearing() {
    }

    public void ApplyLocalization(ICatalog catalog) {
    }

    public void Configure(string signupPage, Action<string> actOnNavigating, Action<AbsoluteLayout, bool> actOnSubmitOrBack) {
        SignupPage       = signupPage;
        ActOnNavigating  = actOnNavigating;
        ActOnBackOrSubmit = actOnSubmitOrBack;
    }

    public void Initialize() {
    }

    private void HandleNavigating(
        object                     sender,
        WebNavigatingEventArgs     e
    ) {
        ActOnNavigating?.Invoke(e.Url);
    }

    private void HandleBackTapped(
        object       sender,
        EventArgs    e
    ) {
        // Passes this step and false to the stored callback.
        ActOnBackOrSubmit?.Invoke(this, false);
    }
}
