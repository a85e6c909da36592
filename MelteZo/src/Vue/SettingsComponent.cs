/*
 * Runs the settings screen as a multi-step wizard. The page arrives through OwnLayout and is wired
 * to this component's callbacks once, in the first OnMounting. Every mount then refills it with
 * the signed-in customer, the stored notification preferences and the biometric option. Handlers
 * for email change, password change, code resend, profile deletion and sign-out call
 * CustomerCredentialsProvider. Each then either presents the next wizard step or shows a snackbar
 * whose text is picked from the returned CallResult. HandleNavigate opens steps, and
 * HandleSubmitOrBack returns to the index, saves notification preferences on leaving that step, or
 * ends the session after a completed email or password change.
 */
using Autofac;

using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Push.Model;
using MelteZo.Push.Service;
using MelteZo.Push.State;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.ViewModel;
using MelteZo.Xform;

using NGettext;

using VueSharp;

using static AirshipDotNet.Airship;

namespace MelteZo.Vue;

/// <summary>
/// The component holds little state of its own: the wizard page, an action lock and a one-time
/// configuration flag. Customer data and edits live in the page, in MelteZoStore and in the push
/// state provider.
/// </summary>
public class SettingsComponent : TabbedComponent, AnynumousDeniedComponent, LocalizableElement
{
  private CatalogProvider CatalogProvider { get; }
  private readonly IStateProvider StateProvider;
  private KeyboardListener KeyboardListener { get; }
  private SafeAreaInsetsInfo SafeAreaInsetsInfo { get; }
  private MelteZoStore MelteZoStore { get; }
  private BiometricAgent BiometricAgent { get; }
  private Router Router { get; }
  private CustomerCredentialsProvider CustomerCredentialsProvider { get; }
  private Messenger Messenger { get; }
  private StatusBarInfo StatusBarInfo { get; }
  private AppConfigurationProvider ConfigurationProvider { get; }
  private AnalyticsProvider AnalyticsProvider { get; }
  private BaseUrl BaseUrl { get; }
  private LocaleProvider LocaleProvider { get; }
  private ITriggerHandler TriggerHandler { get; }
  /// <summary>
  /// Assigned only through OwnLayout. It is null when the layout given is not a SettingsWizardPage,
  /// and then most handlers return early or do nothing through their null-conditional calls.
  /// </summary>
  private Ux.SettingsWizardPage? SettingsWizardPage { get; set; }
  /// <summary>
  /// Lock shared by HandleChangeEmail, HandleChangePassword, HandleConfirmEmail, HandleSendAgain
  /// and HandleNotificationSettingsTapped. While one of them holds it, a second tap on any of them
  /// returns at once, so two credential requests never overlap.
  /// </summary>
  private bool IsActing { get; set; }
  /// <summary>
  /// Makes Configure run once per component instance, so callbacks are not attached again on later
  /// mounts. Initialize still runs on every mount.
  /// </summary>
  private bool WasLayoutConfigured { get; set; }

  public SettingsComponent
  (
    CatalogProvider catalogProvider,
    KeyboardListener keyboardListener,
    SafeAreaInsetsInfo safeAreaInsetsInfo,
    StatusBarInfo statusBarInfo,
    MelteZoStore melteZoStore,
    Messenger messenger,
    BiometricAgent biometricAgent,
    Router router,
    CustomerCredentialsProvider customerCredentialsProvider,
    AppConfigurationProvider configurationProvider,
    AnalyticsProvider analyticsProvider,
    BaseUrl baseUrl,
    LocaleProvider localeProvider,
    ITriggerHandler triggerHandler,
    IStateProvider stateProvider
  )
  {
    CatalogProvider = catalogProvider;
    KeyboardListener = keyboardListener;
    SafeAreaInsetsInfo = safeAreaInsetsInfo;
    MelteZoStore = melteZoStore;
    Messenger = messenger;
    BiometricAgent = biometricAgent;
    Router = router;
    CustomerCredentialsProvider = customerCredentialsProvider;
    StatusBarInfo = statusBarInfo;
    ConfigurationProvider = configurationProvider;
    AnalyticsProvider = analyticsProvider;
    BaseUrl = baseUrl;
    LocaleProvider = localeProvider;
    TriggerHandler = triggerHandler;
    StateProvider = stateProvider;
  }

  public override VisualElement? OwnLayout
  {
    get => SettingsWizardPage;
    // The 'as' cast stores null for any other VisualElement rather than throwing.
    set => SettingsWizardPage = value as Ux.SettingsWizardPage;
  }

  public override Task OnDestroyed()
  {
    // Lets the page release its own resources when the component is torn down. Nothing happens
    // when no page was set.
    SettingsWizardPage?.OnPopped();

    return Task.CompletedTask;
  }

  public override Task OnMounted(object? state)
  {
    return Task.CompletedTask;
  }

  public override async Task OnMounting()
  {
    if (!WasLayoutConfigured)
    {
      WasLayoutConfigured = true;

      // Fetched before Configure because the page receives the password regular expression from
      // the app configuration alongside the callbacks.
      AppConfiguration appConfiguration = await ConfigurationProvider.GetAppConfiguration();

      // The page raises these delegates for its steps' actions. The handlers below read their
      // input back from the page's ForgetfulCustomer and DisplayNotificationsPreferences, not from
      // arguments.
      SettingsWizardPage?.Configure
      (
        KeyboardListener,
        Messenger,
        HandleSubmitOrBack,
        HandleNavigate,
        HandleBiometricStateChanged,
        StatusBarInfo,
        SafeAreaInsetsInfo,
        HandleChangeEmail,
        HandleSignout,
        HandleSendAgain,
        HandleConfirmEmail,
        HandlePrivacyTapped,
        HandleCreditsTapped,
        HandleChangePassword,
        HandleContactUsLinkTapped,
        appConfiguration.PasswordRegEx,
        BaseUrl,
        LocaleProvider,
        HandleDeleteProfileTapped,
        HandleNotificationSettingsTapped
      );
    }

    // The supported type is replaced by None when the sensor is not available. For example, a
    // device that reports a supported type but no usable sensor is initialized with None.
    BiometricAuthenticationType authenticationType = await BiometricAgent.GetSupportedAuthenticationType();
    if (await BiometricAgent.IsBiometricSensorAvailable() == false)
    {
      authenticationType = BiometricAuthenticationType.None;
    }

    ForgetfulCustomer? forgetfulCustomer = null;

    PushRelatedState? pushRelatedState = StateProvider.GetState();

    NotificationPreferences? notificationPreferences = null;

    // Falls back twice: a null state becomes an empty PushRelatedState, and null preferences
    // become a default NotificationPreferences. The display conversion therefore always gets a
    // non-null object.
    notificationPreferences = (pushRelatedState ?? new PushRelatedState()).NotificationPreferences;

    notificationPreferences ??= new NotificationPreferences();

    var displayNotificationPreferences = notificationPreferences.ToDisplayNotificationPreference();

    // Only a Customer utilizer supplies a customer model and a biometric flag. For anyone else,
    // forgetfulCustomer stays null and biometric login is off. A null ShouldUseBiometricLogin also
    // counts as off.
    bool shouldUseBiometric = false;
    if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer)
    {
      forgetfulCustomer = customer.ToForgetfulCustomer();
      shouldUseBiometric = customer.ShouldUseBiometricLogin ?? false;
    }

    // Runs on every mount, not only the first, so the page starts again at SettingsIndex with the
    // current store and push state.
    SettingsWizardPage?.Initialize(
      typeof(Ux.SettingsIndex),
      forgetfulCustomer,
      displayNotificationPreferences,
      authenticationType,
      shouldUseBiometric
    );
  }

  public override void ConfigureLayout()
  {
  }

  public void ApplyLocalization(ICatalog catalog)
  {
    SettingsWizardPage?.ApplyLocalization(catalog);
  }

  /// <summary>
  /// Refreshes the page's customer copy from the store before showing the change-email step, so the
  /// step starts from current profile data. Nothing is shown when no Customer is signed in.
  /// </summary>
  private void PresentChangeEmail()
  {
    if (SettingsWizardPage == null)
    {
      return;
    }

    var forgetfulCustomer = (ForgetfulCustomer?)null;
    if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer)
    {
      forgetfulCustomer = customer.ToForgetfulCustomer();
    }

    if (forgetfulCustomer == null)
    {
      return;
    }

    SettingsWizardPage?.Update(forgetfulCustomer);

    SettingsWizardPage?.PresentStep<Ux.ChangeEmail>();
  }

  /// <summary>
  /// Same pattern as PresentChangeEmail, ending on the password-change step. It is a no-op without
  /// a page or without a signed-in Customer.
  /// </summary>
  private void PresentChangePassword()
  {
    if (SettingsWizardPage == null)
    {
      return;
    }

    var forgetfulCustomer = (ForgetfulCustomer?)null;
    if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer)
    {
      forgetfulCustomer = customer.ToForgetfulCustomer();
    }

    if (forgetfulCustomer == null)
    {
      return;
    }

    SettingsWizardPage?.Update(forgetfulCustomer);

    SettingsWizardPage?.PresentStep<Ux.PasswordChange>();
  }

  /// <summary>
  /// Rebuilds the display preferences from the state provider each time the step opens, so the step
  /// starts from the stored values with the same fallbacks as OnMounting.
  /// </summary>
  private void PresentNotificationSettings()
  {
    if (SettingsWizardPage == null)
    {
      return;
    }

    PushRelatedState? pushRelatedState = StateProvider.GetState();

    NotificationPreferences? notificationPreferences = null;

    notificationPreferences = (pushRelatedState ?? new PushRelatedState()).NotificationPreferences;

    notificationPreferences ??= new NotificationPreferences();

    var displayNotificationPreferences = notificationPreferences.ToDisplayNotificationPreference();

    if (displayNotificationPreferences == null)
    {
      return;
    }

    SettingsWizardPage?.Update(displayNotificationPreferences);

    SettingsWizardPage?.PresentStep<Ux.Pages.Settings_Components.NotificationSettingsPage>();
  }

  /// <summary>
  /// Asks for confirmation first. Declining, or having no Customer with an Id, ends the method
  /// silently. On success there is no snackbar and the user is signed out. Every other result maps
  /// to a catalog message: ERROR and COUPON_EXPIRED share one text, and unlisted results get a
  /// generic one.
  /// </summary>
  private async void HandleDeleteProfileTapped()
  {
    if (!await Messenger.PresentDeleteProfilePopup())
    {
      return;
    }

    if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is not Customer customer || customer.Id == null)
    {
      return;
    }

    bool mustShowSnackbar = true;
    string? snackbarText = null;

    // Loaded before the request so the failure message can be chosen straight from the result.
    ICatalog localCatalog = await CatalogProvider.GetLocalCatalog();

    var callResult = await CustomerCredentialsProvider.DeleteProfile(customer.Id);
    switch (callResult)
    {
      case CallResult.SUCCESS:
        mustShowSnackbar = false;

        // HandleSignout is async void and is not awaited. This method returns while the server
        // sign-out, store dispatch and navigation are still running.
        HandleSignout(null);

        break;
      case CallResult.NO_NETWORK:
        snackbarText = localCatalog.GetString("Connessione internet assente");

        break;
      case CallResult.USER_NOT_FOUND:
        snackbarText = localCatalog.GetString("Utente non trovato");

        break;
      case CallResult.NOT_REACHABLE:
        snackbarText = localCatalog.GetString("Il server non è raggiungibile");

        break;
      case CallResult.ERROR:
      case CallResult.COUPON_EXPIRED:
        snackbarText = localCatalog.GetString("Errore del server, attendi qualche secondo");

        break;
      default:
        snackbarText = localCatalog.GetString("Si è verificato un errore, attendi qualche secondo");

        break;
    }

    if (mustShowSnackbar)
    {
      Messenger.PresentSnackbar(snackbarText);
    }
  }

  private async void HandleNotificationSettingsTapped()
  {
    if (SettingsWizardPage == null)
    {
      return;
    }

    // Shares the lock with the credential handlers, so this tap is ignored while an email or
    // password request is pending.
    if (IsActing)
    {
      return;
    }

    IsActing = true;

    ICatalog localCatalog = await CatalogProvider.GetLocalCatalog();

    var forgetfulCustomer = SettingsWizardPage?.ForgetfulCustomer;
    if (forgetfulCustomer?.Id == null || forgetfulCustomer.NewEmail == null)
    {
      IsActing = false;
      return;
    }

    IsActing = false;
  }

  /// <summary>
  /// Hands the tapped link to LinkExtension.ActOnLink, with this component passed as the first
  /// argument.
  /// </summary>
  private async Task HandleContactUsLinkTapped(string link)
  {
    await LinkExtension.ActOnLink(this, link);
  }

  /// <summary>
  /// Run by the "action:ActOnContactUs" link of the change-email step. The support page gets the
  /// favourite card when the cards are loaded, and null otherwise.
  /// </summary>
  private async Task ActOnContactUs()
  {
    DisplayFuelCard? favoriteCard = null;
    if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer)
    {
      // Finds the card whose Id equals the customer's CurrentCardId. The null-conditional chain
      // and FirstOrDefault both yield null, when the card list is missing and when no card
      // matches.
      favoriteCard = MelteZoStore.State?.CardState?.Cards?.FirstOrDefault(c => c.Id == customer.CurrentCardId);
    }

    // Pushes the support component on top of settings, passing the card or null as its state.
    await Router.PushComponent<ContactSupportComponent, bool>(favoriteCard);
  }

  /// <summary>
  /// Sends the current and new password for the page's customer. A missing Id, Password or
  /// NewPassword ends the method without a request. Success advances to PasswordChangeCompleted
  /// with no snackbar. INVALID_CREDENTIALS has its own message, and every result not listed falls
  /// to the generic server message.
  /// </summary>
  private async Task HandleChangePassword()
  {
    if (IsActing)
    {
      return;
    }

    IsActing = true;

    if (SettingsWizardPage == null)
    {
      return;
    }

    ICatalog localCatalog = await CatalogProvider.GetLocalCatalog();

    bool mustShowSnackbar = true;
    string? snackbarText = null;

    var forgetfulCustomer = SettingsWizardPage?.ForgetfulCustomer;
    if (forgetfulCustomer?.Id == null || forgetfulCustomer.Password == null || forgetfulCustomer.NewPassword == null)
    {
      IsActing = false;
      return;
    }

    var callResult = await CustomerCredentialsProvider.ChangePassword
    (
      forgetfulCustomer.Id,
      forgetfulCustomer.Password,
      forgetfulCustomer.NewPassword
    );

    switch (callResult)
    {
      case CallResult.SUCCESS:
        SettingsWizardPage?.PresentStep<Ux.PasswordChangeCompleted>();

        mustShowSnackbar = false;

        break;
      case CallResult.NO_NETWORK:
        snackbarText = localCatalog.GetString("Connessione internet assente");

        break;
      case CallResult.INVALID_CREDENTIALS:
        snackbarText = localCatalog.GetString("Controlla i dati inseriti e riprova");

        break;
      case CallResult.NOT_REACHABLE:
        snackbarText = localCatalog.GetString("Il server non è raggiungibile");

        break;
      default:
        snackbarText = localCatalog.GetString("Errore del server, attendi qualche secondo");

        break;
    }

    if (mustShowSnackbar)
    {
      Messenger.PresentSnackbar(snackbarText);
    }

    IsActing = false;
  }

  private void HandleCreditsTapped()
  {
    SettingsWizardPage?.PresentStep<Ux.CreditsPage>();
  }

  /// <summary>
  /// Opens the configured privacy address in the system-preferred browser. The Uri constructor with
  /// UriKind.Absolute throws UriFormatException for a relative or malformed value. Because this is
  /// async void, such an exception is not returned to any caller.
  /// </summary>
  private async void HandlePrivacyTapped()
  {
    var appConfiguration = await ConfigurationProvider.GetAppConfiguration();

    await Browser.OpenAsync(new Uri(appConfiguration.PrivacyUri, UriKind.Absolute), BrowserLaunchMode.SystemPreferred);
  }

  /// <summary>
  /// Sends the security code entered on the confirm step for the page's customer Id. Success moves
  /// to ChangeEmailCompleted, where submitting ends the session in HandleSubmitOrBack.
  /// </summary>
  private async Task HandleConfirmEmail()
  {
    if (IsActing)
    {
      return;
    }

    IsActing = true;

    if (SettingsWizardPage == null)
    {
      return;
    }

    ICatalog localCatalog = await CatalogProvider.GetLocalCatalog();

    bool mustShowSnackbar = true;
    string? snackbarText = null;

    var forgetfulCustomer = SettingsWizardPage?.ForgetfulCustomer;
    if (forgetfulCustomer?.Id == null || forgetfulCustomer.SecurityCode == null)
    {
      IsActing = false;
      return;
    }

    var callResult = await CustomerCredentialsProvider.ConfirmChangeEmail
    (
      forgetfulCustomer.Id,
      forgetfulCustomer.SecurityCode
    );

    switch (callResult)
    {
      case CallResult.SUCCESS:
        SettingsWizardPage?.PresentStep<Ux.ChangeEmailCompleted>();

        mustShowSnackbar = false;

        break;
      case CallResult.NO_NETWORK:
        snackbarText = localCatalog.GetString("Connessione internet assente");

        break;
      case CallResult.NOT_REACHABLE:
        snackbarText = localCatalog.GetString("Il server non è raggiungibile");

        break;
      default:
        snackbarText = localCatalog.GetString("Errore del server, attendi qualche secondo");

        break;
    }

    if (mustShowSnackbar)
    {
      Messenger.PresentSnackbar(snackbarText);
    }

    IsActing = false;
  }

  /// <summary>
  /// Requests a new security code for the page customer's Email. This handler checks only that the
  /// customer exists, and passes Email as it is. Success shows nothing, and failures map to the
  /// network, unreachable or generic message.
  /// </summary>
  private async void HandleSendAgain(AbsoluteLayout? obj)
  {
    if (IsActing)
    {
      return;
    }

    IsActing = true;

    if (SettingsWizardPage == null)
    {
      return;
    }

    ICatalog localCatalog = await CatalogProvider.GetLocalCatalog();

    bool mustShowSnackbar = true;
    string? snackbarText = null;

    var forgetfulCustomer = SettingsWizardPage?.ForgetfulCustomer;
    if (forgetfulCustomer == null)
    {
      IsActing = false;
      return;
    }

    var callResult = await CustomerCredentialsProvider.ResendSecurityCode(forgetfulCustomer.Email);

    switch (callResult)
    {
      case CallResult.SUCCESS:
        mustShowSnackbar = false;

        break;
      case CallResult.NO_NETWORK:
        snackbarText = localCatalog.GetString("Connessione internet assente");

        break;
      case CallResult.NOT_REACHABLE:
        snackbarText = localCatalog.GetString("Il server non è raggiungibile");

        break;
      default:
        snackbarText = localCatalog.GetString("Errore del server, attendi qualche secondo");

        break;
    }

    if (mustShowSnackbar)
    {
      Messenger.PresentSnackbar(snackbarText);
    }

    IsActing = false;
  }

  /// <summary>
  /// Steps run in this order: an analytics logout event, then a server sign-out only when a
  /// Customer with an email is present, then the store Signout action, the Airship contact reset
  /// and finally mounting ServiceStationsComponent in place of settings.
  /// </summary>
  private async void HandleSignout(AbsoluteLayout? sender)
  {
    var userLogout = new UserLogout();
    AnalyticsProvider.TrackEvent(userLogout);

    if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer)
    {
      if (customer.Email != null)
      {
        await CustomerCredentialsProvider.Signout(customer.Email);
      }
    }

    // The action is dispatched by name, and nameof keeps the string in step with the store member.
    await MelteZoStore.Dispatch(nameof(MelteZoStore.Signout));
    Instance.ResetContact();
    await Router.MountComponent<ServiceStationsComponent>(null);
  }

  /// <summary>
  /// Requests the change to NewEmail for the page's customer. Success presents ChangeEmailConfirm,
  /// where the security code is entered next. EMAIL_ALREADY_USED has its own message. Without an Id
  /// or a NewEmail the lock is released and no request is made.
  /// </summary>
  private async Task HandleChangeEmail()
  {
    if (SettingsWizardPage == null)
    {
      return;
    }

    if (IsActing)
    {
      return;
    }

    IsActing = true;

    ICatalog localCatalog = await CatalogProvider.GetLocalCatalog();

    bool mustShowSnackbar = true;
    string? snackbarText = null;

    var forgetfulCustomer = SettingsWizardPage?.ForgetfulCustomer;
    if (forgetfulCustomer?.Id == null || forgetfulCustomer.NewEmail == null)
    {
      IsActing = false;
      return;
    }

    var callResult = await CustomerCredentialsProvider.ChangeEmail(forgetfulCustomer.Id, forgetfulCustomer.NewEmail);

    switch (callResult)
    {
      case CallResult.SUCCESS:
        SettingsWizardPage?.PresentStep<Ux.ChangeEmailConfirm>();

        mustShowSnackbar = false;

        break;
      case CallResult.NO_NETWORK:
        snackbarText = localCatalog.GetString("Connessione internet assente");

        break;
      case CallResult.NOT_REACHABLE:
        snackbarText = localCatalog.GetString("Il server non è raggiungibile");

        break;
      case CallResult.EMAIL_ALREADY_USED:
        snackbarText = localCatalog.GetString("Email già utilizzata");

        break;
      default:
        snackbarText = localCatalog.GetString("Errore del server, attendi qualche secondo");

        break;
    }

    if (mustShowSnackbar)
    {
      Messenger.PresentSnackbar(snackbarText);
    }

    IsActing = false;
  }

  /// <summary>
  /// Records the new choice in analytics as "Enabled" or "Disabled", then stores it. The second
  /// argument is always the negation of the first, for example (true, false) when enabling. The
  /// bool from SecurelyStoreBiometryChoice is returned to the page.
  /// </summary>
  private async Task<bool> HandleBiometricStateChanged(bool newValue)
  {
    AnalyticsExtension.RaiseBiometricConfigurationChanged((newValue) ? "Enabled" : "Disabled", MelteZoStore, AnalyticsProvider);

    return await BiometricAgent.SecurelyStoreBiometryChoice(newValue, !newValue);
  }

  /// <summary>
  /// Matches targetName against step class names through nameof, so renaming a step class keeps the
  /// mapping. Names not listed are ignored.
  /// </summary>
  private void HandleNavigate(AbsoluteLayout? sender, string targetName)
  {
    switch (targetName)
    {
      case nameof(Ux.ChangeEmail):
        PresentChangeEmail();

        break;
      case nameof(Ux.PasswordChange):
        PresentChangePassword();

        break;
      case nameof(Ux.Pages.Settings_Components.NotificationSettingsPage):
        PresentNotificationSettings();

        break;
    }
  }

  /// <summary>
  /// Branches on the runtime type of the step that raised the event. Back (mustSubmit false) from
  /// every listed step returns to SettingsIndex, and the notification step also saves on the way.
  /// Submit acts only on the two completed steps. Senders of other types fall through without any
  /// action.
  /// </summary>
  private async void HandleSubmitOrBack(AbsoluteLayout? sender, bool mustSubmit)
  {
    if (SettingsWizardPage == null)
    {
      return;
    }

    switch (sender)
    {
      case Ux.ChangeEmail:
        if (!mustSubmit)
        {
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
      case Ux.ChangeEmailConfirm:
        if (!mustSubmit)
        {
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
      case Ux.ChangeEmailCompleted:
        if (mustSubmit)
        {
          // After a completed email change the session ends locally with the store Signout and the
          // contact reset. Unlike HandleSignout, no analytics event or server sign-out call is
          // made here.
          await MelteZoStore.Dispatch(nameof(MelteZoStore.Signout));
          Instance.ResetContact();
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
          await Router.MountComponent<ServiceStationsComponent>(null);
        }
        else
        {
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
      case Ux.PasswordChange:
        if (!mustSubmit)
        {
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
      case Ux.PasswordChangeCompleted:
        if (mustSubmit)
        {
          // Same local sign-out sequence as after a completed email change, here after a completed
          // password change.
          await MelteZoStore.Dispatch(nameof(MelteZoStore.Signout));
          Instance.ResetContact();
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
          await Router.MountComponent<ServiceStationsComponent>(null);
        }
        else
        {
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
      case Ux.CreditsPage:
        if (!mustSubmit)
        {
          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
      // Leaving the notification step is where edits are saved. The page's display preferences are
      // converted back and written into a copy of the current push state made with 'with'. The
      // same values are then sent to the trigger handler as a PreferencesTag stamped with the
      // current local time.
      case Ux.Pages.Settings_Components.NotificationSettingsPage:
        if (!mustSubmit)
        {
          NotificationPreferences notificationPreferences = SettingsWizardPage.DisplayNotificationsPreferences.ToNotificationPreference();
          // When the state provider holds no PushRelatedState, nothing is saved or triggered, and
          // the page just returns to the index.
          if (StateProvider.GetState() is not PushRelatedState currentState) { SettingsWizardPage?.PresentStep<Ux.SettingsIndex>(); return; }
          var modifiedState = currentState with { NotificationPreferences = notificationPreferences };
          StateProvider.SetState(modifiedState);

          TriggerHandler.HandleTrigger(new PreferencesTag(DateTime.Now,
          SettingsWizardPage.DisplayNotificationsPreferences.FuelPreference,
          SettingsWizardPage.DisplayNotificationsPreferences.EvPreference,
          SettingsWizardPage.DisplayNotificationsPreferences.NorthPreference,
          SettingsWizardPage.DisplayNotificationsPreferences.CenterPreference,
          SettingsWizardPage.DisplayNotificationsPreferences.SouthPreference));

          SettingsWizardPage?.PresentStep<Ux.SettingsIndex>();
        }

        break;
    }
  }
}
