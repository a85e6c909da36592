/*
 * Builds the profile settings wizard from eight fixed steps and gives every step the same Context
 * object as its binding context. The host then calls Configure to hand each step the callbacks and
 * services it needs. Initialize picks the first step and seeds the context and the steps with the
 * customer and notification data. The Update overloads later replace that data in the context and
 * re-initialize only the steps that show it. Each step is found by its type rather than by its
 * position in Steps.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Ux.Pages.Settings_Components;
using MelteZo.ViewModel;
using Microsoft.Maui.Controls;
using NGettext;
using PropertyChanged;

namespace MelteZo.Ux;

public class SettingsWizardPage : WizardPage
{
    #region Tipi annidati

    /// <summary>
    /// Shared binding source for all steps; raises PropertyChanged whenever one of its two
    /// properties is replaced by a different value.
    /// </summary>
    internal class Context : INotifyPropertyChanged
    {
        #region Membri
        public event PropertyChangedEventHandler PropertyChanged;

        private ForgetfulCustomer forgetfulCustomer;
        private DisplayNotificationPreferences displayNotificationsPreferences;
        #endregion

        #region Costruttori
        /// <summary>
        /// Seeds both properties with new instances, so bindings have non-null objects before
        /// Initialize or Update supplies real data.
        /// </summary>
        public Context()
        {
            ForgetfulCustomer = new();
            DisplayNotificationsPreferences = new();
        }
        #endregion

        #region Proprietà pubbliche
        public ForgetfulCustomer ForgetfulCustomer
        {
            get => forgetfulCustomer;
            set
            {
                // The static Equals copes with nulls and uses the type's own Equals, so assigning
                // an equal value raises no event and causes no binding refresh.
                if (Equals(forgetfulCustomer, value))
                {
                    return;
                }
                forgetfulCustomer = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ForgetfulCustomer)));
            }
        }

        public DisplayNotificationPreferences DisplayNotificationsPreferences
        {
            get => displayNotificationsPreferences;
            set
            {
                if (Equals(displayNotificationsPreferences, value))
                {
                    return;
                }
                displayNotificationsPreferences = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayNotificationsPreferences)));
            }
        }
        #endregion

        #region Metodi protetti
        /// <summary>
        /// The null-conditional invoke makes raising the event a no-op when no binding has
        /// subscribed yet.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
        #endregion
    }
    #endregion

    #region Costruttori
    public SettingsWizardPage()
    {
        SettingsIndex settingsIndex = new();
        ChangeEmail changeEmail = new();
        ChangeEmailConfirm changeEmailConfirm = new();
        ChangeEmailCompleted changeEmailCompleted = new();
        PasswordChange passwordChange = new();
        PasswordChangeCompleted passwordChangeCompleted = new();
        CreditsPage creditsPage = new();
        NotificationSettingsPage notifPage = new();

        // Later lookups use First with a type test, so each step type must appear here exactly
        // once for those lookups to find it.
        Steps = new WizardStep[]{
            settingsIndex, changeEmail, changeEmailConfirm, changeEmailCompleted,
            passwordChange, passwordChangeCompleted, creditsPage, notifPage};

        // A single Context instance is shared by every step, so a change set through OwnContext
        // raises one PropertyChanged event that bindings on all eight steps can observe.
        OwnContext = new Context();

        foreach (WizardStep step in Steps)
        {
            step.BindingContext = OwnContext;
        }
    }
    #endregion

    #region Proprietà pubbliche
    /// <summary>
    /// Read-only pass-through to the shared context; it returns whatever Initialize or the matching
    /// Update last stored.
    /// </summary>
    public ForgetfulCustomer ForgetfulCustomer
    {
        get => OwnContext.ForgetfulCustomer;
    }

    public DisplayNotificationPreferences DisplayNotificationsPreferences
    {
        get => OwnContext.DisplayNotificationsPreferences;
    }
    #endregion

    #region Proprietà
    /// <summary>
    /// Created once in the constructor and never replaced; only its properties change.
    /// </summary>
    private Context OwnContext { get; }

    private Action<AbsoluteLayout, bool> ActOnSubmitOrNext { get; set; }
    #endregion

    #region Metodi pubblici
    public override void ApplyLocalization(ICatalog catalog)
    {
        // Base localization runs first, so the Title set after it overrides any title the base
        // assigns.
        base.ApplyLocalization(catalog);
        Title = catalog.GetString("Profilo");
    }

    public void Configure(
        KeyboardListener keyboardListener,
        Messenger messenger,
        Action<AbsoluteLayout, bool> actOnSubmitOrBack,
        Action<AbsoluteLayout, string> actOnNavigate,
        Func<bool, Task<bool>> actOnBiometricStateChanged,
        StatusBarInfo? statusBarInfo,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        Func<Task> actOnChangeEmail,
        Action<AbsoluteLayout> actOnSignout,
        Action<AbsoluteLayout> actOnSendAgain,
        Func<Task> actOnConfirmEmail,
        Action actOnPrivacyTapped,
        Action actOnCreditsTapped,
        Func<Task> actOnCreateNewPassword,
        Func<string, Task> actOnContactUsLinkTapped,
        string passwordRegEx,
        BaseUrl baseUrl,
        LocaleProvider localeProvider,
        Action actOnDeleteProfileTapped,
        Action actOnNotificationSettingsTapped
        )
    {
        // With no steps, nothing is configured and every callback passed in is dropped.
        if (Steps is null)
        {
            return;
        }

        // First returns the step, and the `is` pattern both checks and casts it; First throws if
        // no step of that type is in Steps. Each step receives only the subset of arguments it
        // uses, but actOnSubmitOrBack goes to all eight.
        if (Steps.First(s => s is SettingsIndex) is SettingsIndex settingsIndex)
        {
            settingsIndex.Configure(
                actOnSubmitOrBack,
                actOnNavigate,
                actOnBiometricStateChanged,
                actOnSignout,
                actOnPrivacyTapped,
                actOnCreditsTapped,
                actOnDeleteProfileTapped,
                actOnNotificationSettingsTapped);
        }

        if (Steps.First(s => s is ChangeEmail) is ChangeEmail changeEmail)
        {
            changeEmail.Configure(
                messenger,
                actOnSubmitOrBack,
                keyboardListener,
                statusBarInfo,
                safeAreaInsetsInfo,
                actOnChangeEmail,
                actOnContactUsLinkTapped);
        }

        if (Steps.First(s => s is ChangeEmailConfirm) is ChangeEmailConfirm changeEmailConfirm)
        {
            changeEmailConfirm.Configure(
                keyboardListener,
                statusBarInfo,
                safeAreaInsetsInfo,
                messenger,
                actOnSubmitOrBack,
                actOnSendAgain,
                actOnConfirmEmail);
        }

        if (Steps.First(s => s is ChangeEmailCompleted) is ChangeEmailCompleted changeEmailCompleted)
        {
            changeEmailCompleted.Configure(
                actOnSubmitOrBack);
        }

        if (Steps.First(s => s is PasswordChange) is PasswordChange passwordChange)
        {
            passwordChange.Configure(
                keyboardListener,
                statusBarInfo,
                safeAreaInsetsInfo,
                messenger,
                actOnSubmitOrBack,
                actOnCreateNewPassword,
                passwordRegEx);
        }

        if (Steps.First(s => s is PasswordChangeCompleted) is PasswordChangeCompleted passwordChangeCompleted)
        {
            passwordChangeCompleted.Configure(
                actOnSubmitOrBack);
        }

        // The credits step is the only one given baseUrl and localeProvider.
        if (Steps.First(s => s is CreditsPage) is CreditsPage creditsPage)
        {
            creditsPage.Configure(
                baseUrl,
                actOnSubmitOrBack,
                safeAreaInsetsInfo,
                localeProvider);
        }

        if (Steps.First(s => s is NotificationSettingsPage) is NotificationSettingsPage notificationSettingsPage)
        {
            notificationSettingsPage.Configure(
                keyboardListener,
                statusBarInfo,
                safeAreaInsetsInfo,
                messenger,
                actOnSubmitOrBack);
        }
    }

    /// <summary>
    /// Must be called after Configure has wired the steps, because steps such as SettingsIndex are
    /// initialized here with data their callbacks act on.
    /// </summary>
    [SuppressPropertyChangedWarnings]
    public void Initialize(Type firstStepType,
        ForgetfulCustomer forgetfulCustomer,
        DisplayNotificationPreferences notificationPreferences,
        BiometricAuthenticationType biometricAuthenticationType,
        bool shouldUseBiometricLogin)
    {
        // The base wizard gets the starting step type before any step state is seeded.
        base.Initialize(firstStepType);

        // The context is updated before the Steps null check, so the public ForgetfulCustomer
        // property reflects the new customer even when there are no steps.
        OwnContext.ForgetfulCustomer = forgetfulCustomer;

        if (Steps is null)
        {
            return;
        }
        // SettingsIndex receives the biometric type and login flag, and only in this call; neither
        // Update overload passes them again.
        if (Steps.First(s => s is SettingsIndex) is SettingsIndex settingsIndex)
        {
            settingsIndex.Initialize(
                forgetfulCustomer,
                biometricAuthenticationType,
                shouldUseBiometricLogin);
        }

        if (Steps.First(s => s is ChangeEmailConfirm) is ChangeEmailConfirm changeEmailConfirm)
        {
            changeEmailConfirm.Initialize();
        }

        if (Steps.First(s => s is ChangeEmail) is ChangeEmail changeEmail)
        {
            changeEmail.Initialize(
                forgetfulCustomer);
        }

        if (Steps.First(s => s is PasswordChange) is PasswordChange passwordChange)
        {
            passwordChange.Initialize();
        }

        // The notification preferences go straight to their step here rather than through
        // OwnContext, which keeps its own instance until Update(DisplayNotificationPreferences)
        // replaces it.
        if (Steps.First(s => s is NotificationSettingsPage) is NotificationSettingsPage notificationSettingsPage)
        {
            notificationSettingsPage.Initialize(
                notificationPreferences);
        }
    }

    /// <summary>
    /// Refreshes the customer after the wizard is running. Only ChangeEmail and PasswordChange are
    /// re-initialized; SettingsIndex and the other steps are not re-initialized and only see the
    /// new value through the shared context.
    /// </summary>
    public void Update(ForgetfulCustomer forgetfulCustomer)
    {
        // Setting a different customer raises PropertyChanged on the shared context before the
        // steps are re-initialized.
        OwnContext.ForgetfulCustomer = forgetfulCustomer;

        if (Steps is null)
        {
            return;
        }

        if (Steps.First(s => s is ChangeEmail) is ChangeEmail changeEmail)
        {
            // This is the same call Initialize makes, so ChangeEmail is re-seeded with the new
            // customer.
            changeEmail.Initialize(
                forgetfulCustomer);
        }

        if (Steps.First(s => s is PasswordChange) is PasswordChange passwordChange)
        {
            passwordChange.Initialize();
        }
    }

    /// <summary>
    /// Replaces the notification preferences in the shared context and then re-initializes only the
    /// notification step with them. For example, passing an instance equal to the current one
    /// raises no PropertyChanged, but the step is still re-initialized.
    /// </summary>
    public void Update(DisplayNotificationPreferences displayNotificationPreferences)
    {
        OwnContext.DisplayNotificationsPreferences = displayNotificationPreferences;

        if (Steps is null)
        {
            return;
        }

        if (Steps.First(s => s is NotificationSettingsPage) is NotificationSettingsPage notificationSettingsPage)
        {
            notificationSettingsPage.Initialize(displayNotificationPreferences);
        }
    }
    #endregion
}
