/*
 * A wizard step that collects the security code sent to a customer's new email address, validates
 * it as it is typed and when focus leaves the field, and hands navigation and confirmation to
 * callbacks supplied by the host. Configure must run first to store the back, resend and confirm
 * callbacks and the messenger. ApplyLocalization sets the template that OnAppearing fills with the
 * new email. Initialize clears the field and disables Continue; the confirm path copies the
 * entered code onto the binding context's customer before awaiting the confirm callback.
 */
using MelteZo.Model.Core;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Service.Core;
using Maui.Skeleton;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using NGettext;
using System;
using System.Threading.Tasks;

namespace MelteZo.Ux;

public partial class ChangeEmailConfirm : WizardStep, LocalizableElement
{
  string _securityCodeErrorDescription;
  Messenger _messenger;
  string _whatWeDidTemplate;

  /// <summary>
  /// Set only by Configure; each handler checks for null, so an unconfigured step ignores taps.
  /// </summary>
  Action<AbsoluteLayout, bool> ActOnBack { get; set; }
  Action<AbsoluteLayout> ActOnSendAgain { get; set; }
  Func<Task> ActOnConfirmEmail { get; set; }
  /// <summary>
  /// Localized error text, returned as the error half of every validation result whether or not the
  /// code is valid.
  /// </summary>
  string SecurityCodeErrorDescription
  {
    get => _securityCodeErrorDescription;
    set
    {
      if (_securityCodeErrorDescription == value) return;
      _securityCodeErrorDescription = value;
      OnPropertyChanged(nameof(SecurityCodeErrorDescription));
    }
  }
  Messenger Messenger
  {
    get => _messenger;
    set
    {
      if (_messenger == value) return;
      _messenger = value;
      OnPropertyChanged(nameof(Messenger));
    }
  }
  string WhatWeDidTemplate
  {
    get => _whatWeDidTemplate;
    set
    {
      if (_whatWeDidTemplate == value) return;
      _whatWeDidTemplate = value;
      OnPropertyChanged(nameof(WhatWeDidTemplate));
    }
  }

  public ChangeEmailConfirm()
  {
    InitializeComponent();
  }

  #region LocalizableElement

  public void ApplyLocalization(ICatalog catalog)
  {
    PageTitle.Text = catalog.GetString("Recupera password");
    EnterYourCode.Text = catalog.GetString("Digita il tuo codice");
    WhatWeDidTemplate = catalog.GetString(" Abbiamo inviato un codice a 6 cifre all'indirizzo email <b>{0}</b>");
    SecurityCode.Placeholder = catalog.GetString("Codice di sicurezza");
    DidNotReceiveCode.Text = catalog.GetString("Non hai ricevuto il codice? ");
    ResendCode.Text = catalog.GetString("Invia di nuovo");
    ContinueButton.ButtonText = catalog.GetString("Continua").ToUpper();
    SecurityCodeErrorDescription = catalog.GetString("Il codice non è corretto");
  }

  #endregion

  #region Overrides

  public override void OnAppearing()
  {
    var customer = (BindingContext as SettingsWizardPage.Context)?.ForgetfulCustomer;

    // The template is null until ApplyLocalization runs, so the message is rendered only after
    // localization; a null customer leaves the {0} slot empty.
    if (WhatWeDidTemplate is not null)
      WhatWeDid.HtmlText = string.Format(WhatWeDidTemplate, customer?.NewEmail);

    ContinueButton.OnAppearing();
  }

  public override void OnDisappearing()
  {
    ContinueButton.OnDisappearing();
  }

  #endregion

  #region public

  public void Configure(KeyboardListener keyboardListener,
    StatusBarInfo statusBarInfo,
    SafeAreaInsetsInfo safeAreaInsetsInfo,
    Messenger messenger,
    Action<AbsoluteLayout, bool> actOnBack,
    Action<AbsoluteLayout> actOnSendAgain,
    Func<Task> actOnConfirmEmail)
  {
    ActOnBack = actOnBack;
    ActOnSendAgain = actOnSendAgain;
    ActOnConfirmEmail = actOnConfirmEmail;
    Messenger = messenger;

    // Continue taps are routed to HandleContinueButtonTapped.
    ContinueButton.Configure(
      keyboardListener,
      safeAreaInsetsInfo,
      statusBarInfo,
      null,
      HandleContinueButtonTapped,
      true);
  }

  internal void Initialize()
  {
    // Continue stays disabled until HandleInputTextChanged sees a valid code.
    SecurityCode.SetError(false);
    SecurityCode.Text = null;
    ContinueButton.IsEnabled = false;
  }

  #endregion

  #region fields validation

  (bool isValid, string errorDescription) ValidateSecurityCode()
  {
    // Callers show the description only when isValid is false.
    return (SecurityCode.Text.IsValidSecurityCode(), SecurityCodeErrorDescription);
  }

  #endregion

  #region handlers

  void HandleSecurityCodeFocused(object sender, FocusEventArgs e)
  {
    // Gaining focus clears the error mark; losing it validates and, on failure, marks the field
    // and shows a snackbar.
    if (e.IsFocused)
    {
      SecurityCode.SetError(false);
    }
    else
    {
      var validation = ValidateSecurityCode();

      SecurityCode.SetError(!validation.isValid);

      if (!validation.isValid)
        Messenger?.PresentSnackbar(validation.errorDescription);
    }
  }

  void HandleInputTextChanged(object sender, TextChangedEventArgs e)
  {
    var (isValid, _) = ValidateSecurityCode();
    // A valid code dismisses any earlier error snackbar; invalid typing shows none here and waits
    // for focus loss.
    if (isValid)
      Messenger?.KillSnackbar();

    ContinueButton.IsEnabled = isValid;
  }

  void HandleBackTapped(object sender, EventArgs e)
  {
    SecurityCode.Unfocus();
    ActOnBack?.Invoke(this, false);
  }

  async Task HandleContinueButtonTapped()
  {
    // The code is stored before the callback so the confirm step can read it; with an unexpected
    // context nothing is stored but the callback still runs.
    if (BindingContext is SettingsWizardPage.Context context && context.ForgetfulCustomer is not null)
      context.ForgetfulCustomer.SecurityCode = SecurityCode.Text;

    SecurityCode.Unfocus();

    if (ActOnConfirmEmail is not null)
      await ActOnConfirmEmail();
  }

  void HandleSendAgain(object sender, EventArgs e)
  {
    // The host receives this step as the layout to act on.
    ActOnSendAgain?.Invoke(this);
  }

  #endregion
}
