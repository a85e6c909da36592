namespace MelteZo.Ux;

using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using NGettext;
using System;
using System.Threading.Tasks;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChangeEmail : WizardStep, LocalizableElement
{
    private Action<AbsoluteLayout, bool>? actOnBack;

    private Func<Task>? actOnChangeEmail;

    private string? emailErrorDescription;

    private string? localizedDescriptionText;

    private Messenger? messenger;

    public ChangeEmail()
    {
        this.InitializeComponent();

        this.Email.Initialize(false, false, null, true);
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        this.PageTitle.Text = catalog.GetString("Modifica email");

        this.ConfirmButton.ButtonText = catalog.GetString("Conferma").ToUpper();

        this.HelpText.HtmlText = catalog.GetString("Hai bisogno d'aiuto? <a href=\"action:ActOnContactUs\">Contattaci</a>");

        LocalizedDescriptionText = catalog.GetString("La tua email attuale è<br><b>{0}</b><br>per modificarla compila il campo sottostante:");

        this.Email.Placeholder = catalog.GetString("Inserisci la nuova email");

        this.EmailErrorDescription = catalog.GetString("L'email non è corretta");
    }

    private (bool success, string? error) ValidateEmail()
    {
        // The stored customer is the baseline; if the binding context is not the settings wizard
        // context, currentEmail is null and only the format check applies.
        var currentEmail = ((this.BindingContext as SettingsWizardPage.Context)?.ForgetfulCustomer)?.Email;
        var newEmail = this.Email.Text;

        // The error text is returned even on success; callers must check success before showing
        // it.
        return (newEmail.IsValidEmail() && newEmail != currentEmail, this.EmailErrorDescription);
    }

    private Action<AbsoluteLayout, bool>? ActOnBack
    {
        get => this.actOnBack;
        set
        {
            // Each setter skips equal values so OnPropertyChanged fires only on a real change.
            if (Equals(this.actOnBack, value))
            {
                return;
            }

            this.actOnBack = value;
            this.OnPropertyChanged(nameof(ActOnBack));
        }
    }

    private Func<Task>? ActOnChangeEmail
    {
        get => this.actOnChangeEmail;
        set
        {
            if (Equals(this.actOnChangeEmail, value))
            {
                return;
            }

            this.actOnChangeEmail = value;
            this.OnPropertyChanged(nameof(ActOnChangeEmail));
        }
    }

    private string? EmailErrorDescription
    {
        get => this.emailErrorDescription;
        set
        {
            // Strings compare ordinally, so texts that differ only in case still count as changed.
            if (string.Equals(this.emailErrorDescription, value, StringComparison.Ordinal))
            {
                return;
            }

            this.emailErrorDescription = value;
            this.OnPropertyChanged(nameof(EmailErrorDescription));
        }
    }

    private string? LocalizedDescriptionText
    {
        get => this.localizedDescriptionText;
        set
        {
            if (string.Equals(this.localizedDescriptionText, value, StringComparison.Ordinal))
            {
                return;
            }

            this.localizedDescriptionText = value;
            this.OnPropertyChanged(nameof(LocalizedDescriptionText));
        }
    }

    private Messenger? Messenger
    {
        get => this.messenger;
        set
        {
            if (Equals(this.messenger, value))
            {
                return;
            }

            this.messenger = value;
            this.OnPropertyChanged(nameof(Messenger));
        }
    }

    public override void OnAppearing()
    {
        this.ConfirmButton.OnAppearing();
    }

    public override void OnDisappearing()
    {
        this.ConfirmButton.OnDisappearing();
    }

    /// <summary>
    /// The confirm button is wired to HandleContinueButtonTapped here; before Configure it has no
    /// tap handler.
    /// </summary>
    public void Configure(
        Messenger messenger,
        Action<AbsoluteLayout, bool> actOnBack,
        KeyboardListener keyboardListener,
        StatusBarInfo statusBarInfo,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        Func<Task> actOnChangeEmail,
        Func<string, Task> actOnLinkTapped)
    {
        this.Messenger = messenger;
        this.ActOnBack = actOnBack;
        this.ActOnChangeEmail = actOnChangeEmail;

        this.HelpText.Configure(actOnLinkTapped);

        this.ConfirmButton.Configure(
            keyboardListener,
            safeAreaInsetsInfo,
            statusBarInfo,
            null,
            this.HandleContinueButtonTapped,
            true);
    }

    public void Initialize(DisplayCustomer? displayCustomer)
    {
        // Clearing the field and disabling the button resets the step each time it is shown, so a
        // stale valid entry cannot be confirmed.
        this.Email.SetError(false);
        this.Email.Text = null;

        this.ConfirmButton.IsEnabled = false;

        // ApplyLocalization must run before Initialize, otherwise the description keeps its
        // design-time text and shows no current address.
        if (LocalizedDescriptionText is not null)
        {
            // The localized template holds a {0} slot for the current address; a null customer
            // leaves the bold line empty.
            this.Description.HtmlText = string.Format(this.LocalizedDescriptionText, displayCustomer?.Email);
        }
    }

    private async Task HandleContinueButtonTapped()
    {
        // The new address is stored on the shared customer before the callback runs, because the
        // confirmation step reads it from there.
        if (this.BindingContext is SettingsWizardPage.Context ctx && ctx.ForgetfulCustomer is not null)
        {
            ctx.ForgetfulCustomer.NewEmail = this.Email.Text;
        }

        // Unfocusing here triggers the focus-lost validation, which can show the error snackbar
        // for an invalid address.
        this.Email.Unfocus();

        if (this.ActOnChangeEmail is not null)
        {
            await this.ActOnChangeEmail.Invoke();
        }
    }

    private void NavigationBackIconTapped(object sender, EventArgs e)
    {
        this.CloseKeyboard();

        this.ActOnBack?.Invoke(this, false);
    }

    private void HandleInputTextChanged(object sender, TextChangedEventArgs e)
    {
        var validationResult = this.ValidateEmail();

        // Only a success removes the snackbar; an invalid address leaves an existing one shown
        // until focus is lost and validation runs again.
        if (validationResult.success)
        {
            this.Messenger?.KillSnackbar();
        }

        this.ConfirmButton.IsEnabled = validationResult.success;
    }

    private void OnBackgroundTapped(object sender, EventArgs e)
    {
        this.Email.Unfocus();

        this.CloseKeyboard();
    }

    private void CloseKeyboard()
    {
#if ANDROID
        var activity = Platform.CurrentActivity;

        if (activity is not null)
        {
            var inputMethodManager = activity.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            // The decor view's window token is what the input method manager needs to hide the
            // soft keyboard.
            var windowToken = activity.Window?.DecorView?.WindowToken;

            if (windowToken is not null && inputMethodManager is not null)
            {
                inputMethodManager.HideSoftInputFromWindow(windowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }
#endif
    }

    private void HandleEmailFocused(object sender, FocusEventArgs e)
    {
        // While the user is editing, the error state is hidden; validation errors appear only when
        // focus leaves the field.
        if (e.IsFocused)
        {
            this.Email.SetError(false);
        }
        else
        {
            var validationResult = this.ValidateEmail();

            this.Email.SetError(!validationResult.success);

            if (!validationResult.success)
            {
                this.Messenger?.PresentSnackbar(validationResult.error);
            }
        }
    }
}
