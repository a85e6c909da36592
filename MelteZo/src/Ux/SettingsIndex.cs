/*
 * A settings page step that shows the customer's initials, name and email and a biometric login
 * switch, and hands each tap to a callback its host supplies. The host calls Configure to store
 * the callbacks, Initialize to fill the labels and show or hide the biometric section, and
 * ApplyLocalization to set label texts from a gettext catalog. A callback left null makes its tap
 * do nothing. The selfInteraction flag marks switch changes made by code, so the toggle handler
 * does not pass them to the host as user choices.
 */
using System;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using NGettext;

namespace MelteZo.Ux
{
    public partial class SettingsIndex  : WizardStep, LocalizableElement
    {
        /// <summary>
        /// Host callbacks stored by Configure and read through the wrapper properties below; each
        /// may be null.
        /// </summary>
        Action<AbsoluteLayout, bool> actOnSubmitOrBack;
        Action<AbsoluteLayout, string> actOnNavigate;
        Func<bool, System.Threading.Tasks.Task<bool>> actOnBiometricStateChanged;
        Action<AbsoluteLayout> actOnSignout;
        Action actOnPrivacyTapped;
        Action actOnCreditsTapped;
        Action actOnDeleteProfileTapped;
        Action actOnNotificationSettingsTapped;
        /// <summary>
        /// Set just before code flips BiometricEnableStatusSwitch, and cleared by
        /// BiometricStateChanged when it sees it.
        /// </summary>
        bool selfInteraction;

        /// <summary>
        /// Each setter returns early when the delegate is unchanged, so PropertyChanged is raised
        /// only on a real change.
        /// </summary>
        Action<AbsoluteLayout, bool> ActOnBackOrSubmit { get => actOnSubmitOrBack; set { if (object.Equals(actOnSubmitOrBack, value)) return; actOnSubmitOrBack = value; OnPropertyChanged("ActOnBackOrSubmit"); } }
        Action<AbsoluteLayout, string> ActOnNavigate { get => actOnNavigate; set { if (object.Equals(actOnNavigate, value)) return; actOnNavigate = value; OnPropertyChanged("ActOnNavigate"); } }
        Func<bool, System.Threading.Tasks.Task<bool>> ActOnBiometricStateChanged { get => actOnBiometricStateChanged; set { if (object.Equals(actOnBiometricStateChanged, value)) return; actOnBiometricStateChanged = value; OnPropertyChanged("ActOnBiometricStateChanged"); } }
        Action<AbsoluteLayout> ActOnSignout { get => actOnSignout; set { if (object.Equals(actOnSignout, value)) return; actOnSignout = value; OnPropertyChanged("ActOnSignout"); } }
        Action ActOnPrivacyTapped { get => actOnPrivacyTapped; set { if (object.Equals(actOnPrivacyTapped, value)) return; actOnPrivacyTapped = value; OnPropertyChanged("ActOnPrivacyTapped"); } }
        Action ActOnCreditsTapped { get => actOnCreditsTapped; set { if (object.Equals(actOnCreditsTapped, value)) return; actOnCreditsTapped = value; OnPropertyChanged("ActOnCreditsTapped"); } }
        Action ActOnDeleteProfileTapped { get => actOnDeleteProfileTapped; set { if (object.Equals(actOnDeleteProfileTapped, value)) return; actOnDeleteProfileTapped = value; OnPropertyChanged("ActOnDeleteProfileTapped"); } }
        Action ActOnNotificationSettingsTapped { get => actOnNotificationSettingsTapped; set { if (object.Equals(actOnNotificationSettingsTapped, value)) return; actOnNotificationSettingsTapped = value; OnPropertyChanged("ActOnNotificationSettingsTapped"); } }

        bool IsSelfInteraction { get => selfInteraction; set { if (selfInteraction == value) return; selfInteraction = value; OnPropertyChanged("IsSelfInteraction"); } }

        public SettingsIndex()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The source-language strings are the catalog keys, so changing one needs a matching
        /// catalog entry or GetString returns the key text.
        /// </summary>
        public void ApplyLocalization(ICatalog catalog)
        {
            PageTitle.Text = catalog.GetString("Profilo");
            SignoutUser.Text = catalog.GetString("Esci");
            ChangeEmail.Text = catalog.GetString("Modifica email");
            this.ChangePassword.Text = catalog.GetString("Modifica password");
            this.Privacy.Text = catalog.GetString("Privacy");
            this.Credits.Text = catalog.GetString("Credits");
            this.DeleteProfile.Text = catalog.GetString("Cancella Profilo");
            NotificationSettingsLabel.Text = catalog.GetString("Imposta notifiche");
        }

        /// <summary>
        /// Nothing is loaded or released on appearing or disappearing; all state comes from
        /// Configure and Initialize.
        /// </summary>
        public override void OnAppearing()
        {
        }

        public override void OnDisappearing()
        {
        }

        /// <summary>
        /// Only stores the delegates and does not touch the UI, so it can run before or after
        /// Initialize.
        /// </summary>
        public void Configure(Action<AbsoluteLayout, bool> actOnSubmitOrBack, Action<AbsoluteLayout, string> actOnNavigate, Func<bool, System.Threading.Tasks.Task<bool>> actOnBiometricStateChanged, Action<AbsoluteLayout> actOnSignout, Action actOnPrivacyTapped, Action actOnCreditsTapped, Action actOnDeleteProfileTapped, Action actOnNotificationSettingsTapped)
        {
            ActOnBackOrSubmit = actOnSubmitOrBack;
            ActOnBiometricStateChanged = actOnBiometricStateChanged;
            ActOnNavigate = actOnNavigate;
            ActOnSignout = actOnSignout;
            ActOnPrivacyTapped = actOnPrivacyTapped;
            ActOnCreditsTapped = actOnCreditsTapped;
            ActOnDeleteProfileTapped = actOnDeleteProfileTapped;
            ActOnNotificationSettingsTapped = actOnNotificationSettingsTapped;
        }

        /// <summary>
        /// A null displayCustomer leaves the name, initials and email labels as they were.
        /// </summary>
        public void Initialize(DisplayCustomer displayCustomer,
                                Service.Core.BiometricAuthenticationType biometricAuthenticationType,
                                bool shouldUseBiometricLogin)
        {
            // Customer Initials
            if (displayCustomer != null)
            {
                NameInitials.Text = displayCustomer.Initials;
                Fullname.Text = displayCustomer.FullName;

                // A null Email keeps whatever text the label already had.
                if (displayCustomer.Email != null)
                    Email.Text = displayCustomer.Email;
            }


            // With no sensor the section is hidden and the switch state is not set.
            if (biometricAuthenticationType == Service.Core.BiometricAuthenticationType.NONE)
            {
                BiometrySettings.IsVisible = false;
            }
            else
            {
                // The switch is set before the section becomes visible; this is a code change, so
                // IsSelfInteraction is not set here.
                BiometricEnableStatusSwitch.IsToggled = shouldUseBiometricLogin;
                BiometricTypeIcon.Source = biometricAuthenticationType.GetSensorIconSource();
                BiometricTypeName.Text = biometricAuthenticationType.GetSensorDescription();
                BiometrySettings.IsVisible = true;
            }
        }

        void SignoutTapped(object sender, EventArgs e)
        {
            ActOnSignout?.Invoke(this);
        }

        /// <summary>
        /// A tap on the row toggles the switch and then runs the state handler directly with the
        /// new value.
        /// </summary>
        void OnSwitchTapped(object sender, EventArgs e)
        {
            IsSelfInteraction = true;
            // If the switch's Toggled event runs BiometricStateChanged, that run sees the flag,
            // clears it and returns, so only the explicit call below reaches the host callback.
            BiometricEnableStatusSwitch.IsToggled = !BiometricEnableStatusSwitch.IsToggled;
            BiometricStateChanged(BiometricEnableStatusSwitch, new ToggledEventArgs(BiometricEnableStatusSwitch.IsToggled));
        }

        /// <summary>
        /// Awaits the host's answer; a false result undoes the toggle. Example: user turns it on,
        /// e.Value is true, the host returns false, and the switch is set back to false.
        /// </summary>
        async void BiometricStateChanged(object sender, ToggledEventArgs e)
        {
            // A change flagged as made by code is swallowed once and the flag is reset.
            if (IsSelfInteraction)
            {
                IsSelfInteraction = false;
                return;
            }

            // IF someone subscribed to the action, sends the event and waits for feedback
            if (ActOnBiometricStateChanged != null)
            {
                // IF the action fails, returns the value to the previous one
                if (await ActOnBiometricStateChanged(e.Value) == false)
                {
                    // Flag set before the revert so a Toggled run caused by it is not sent back to
                    // the host as a new request.
                    IsSelfInteraction = true;
                    BiometricEnableStatusSwitch.IsToggled = !e.Value;
                }
            }

            // Reset on every path that reaches the host, so a stale flag cannot swallow the next
            // real toggle.
            IsSelfInteraction = false;
        }

        void ChangeEmailTapped(object sender, EventArgs e)
        {
            // The string tells the host's navigate callback which page to open; the page is passed
            // so the host knows the caller.
            ActOnNavigate?.Invoke(this, "ChangeEmail");
        }

        void ChangePasswordTapped(object sender, EventArgs e)
        {
            ActOnNavigate?.Invoke(this, "PasswordChange");
        }

        void PrivacyTapped(object sender, EventArgs e)
        {
            ActOnPrivacyTapped?.Invoke();
        }

        void CreditsTapped(object sender, EventArgs e)
        {
            ActOnCreditsTapped?.Invoke();
        }

        void DeleteProfileTapped(object sender, EventArgs e)
        {
            ActOnDeleteProfileTapped?.Invoke();
        }

        void NotificationSettingsTapped(object sender, EventArgs e)
        {
            // Notification settings go through the shared navigate callback with its own key, not
            // through ActOnNotificationSettingsTapped.
            ActOnNavigate?.Invoke(this, "NotificationSettingsPage");
        }
    }
}
