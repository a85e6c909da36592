/*
 * Wizard step shown after a password change succeeds. It translates its title, message and sign-in
 * button through the catalog, and sends a back tap to the callback that Configure stores. The
 * callback receives the step itself as an AbsoluteLayout plus true. If Configure was never called,
 * a tap does nothing.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls.Xaml;
using NGettext;

namespace MelteZo.Ux;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PasswordRecoverSuccess : WizardStep, LocalizableElement
{
    private Action<AbsoluteLayout, bool> _actOnBackOrSubmit;

    /// <summary>
    /// The setter compares delegates by value, so assigning the same target and method again raises
    /// no property-change notification.
    /// </summary>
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
    public PasswordRecoverSuccess()
    {
        InitializeComponent();
    }
    public void ApplyLocalization(ICatalog catalog)
    {
        Title.Text = catalog.GetString("Password modificata con successo");
        CtaText.Text = catalog.GetString("Utilizza la tua nuova password per accede all’app");
        // Upper-casing runs after translation, so the button is upper-case in every language,
        // using the current culture's rules.
        SignInButton.Text = catalog.GetString("Accedi")
            .ToUpper();
    }

    public override void OnAppearing()
    {

    }
    public override void OnDisappearing()
    {

    }

    public void Configure(Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        ActOnBackOrSubmit = actOnSubmitOrBack;
    }

    private void HandleBackTapped(object sender, EventArgs e)
    {
        // This step passes true, while WebPasswordRecover passes false for the same tap, so a
        // shared callback can tell the two steps apart.
        ActOnBackOrSubmit?.Invoke(this, true);
    }
}
