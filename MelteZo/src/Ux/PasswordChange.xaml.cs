using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using Autofac;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using System;
using System.Threading.Tasks;
#if ANDROID
using Android.OS;
using Android.App;
using Android.Views.InputMethods;
#endif

namespace MelteZo.Ux
{
    public partial class PasswordChange : WizardStep, LocalizableElement
	{
        private Action<AbsoluteLayout, bool> _actOnBack;
        private Func<Task> _actOnCreateNewPassword;
        private string _passwordRegEx;
        private string _passwordErrorDescription;
        private string _passwordNonMatchingDescription;
        private Messenger _messenger;
        private bool _isNavigatingBackInternal;

        private Action<AbsoluteLayout, bool> ActOnBack
        {
            get => _actOnBack;
            set
            {
                if (Equals(_actOnBack, value))
                {
                    return;
                }
                _actOnBack = value;
                OnPropertyChanged();
            }
        }

        private Func<Task> ActOnCreateNewPassword
        {
            get => _actOnCreateNewPassword;
            set
            {
                if (Equals(_actOnCreateNewPassword, value))
                {
                    return;
                }
                _actOnCreateNewPassword = value;
                OnPropertyChanged();
            }
        }

        private string PasswordRegEx
        {
            get => _passwordRegEx;
            set
            {
                if (string.Equals(_passwordRegEx, value, StringComparison.Ordinal))
                {
                    return;
                }
                _passwordRegEx = value;
                OnPropertyChanged();
            }
        }

        private string PasswordErrorDescription
        {
            get => _passwordErrorDescription;
            set
            {
                if (string.Equals(_passwordErrorDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                _passwordErrorDescription = value;
                OnPropertyChanged();
            }
        }

        private string PasswordNonMatchingDescription
        {
            get => _passwordNonMatchingDescription;
            set
            {
                if (string.Equals(_passwordNonMatchingDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                _passwordNonMatchingDescription = value;
                OnPropertyChanged();
            }
        }

        private Messenger Messenger
        {
            get => _messenger;
            set
            {
                if (Equals(_messenger, value))
                {
                    return;
                }
                _messenger = value;
                OnPropertyChanged();
            }
        }

        private bool _isNavigatingBack
        {
            get => _isNavigatingBackInternal;
            set
            {
                if (_isNavigatingBackInternal == value) return;
                _isNavigatingBackInternal = value;
                OnPropertyChanged();
            }
        }

		public PasswordChange()
		{
			InitializeComponent();
		}

        public void ApplyLocalization(NGettext.ICatalog catalog)
        {
            PageTitle.Text = catalog.GetString("Modifica password");
            Title.Text = catalog.GetString("Modifica password");
            CtaText.Text = catalog.GetString("Scegli la nuova password per il tuo account");
            Password.Placeholder = catalog.GetString("Nuova Password");
            CurrentPassword.Placeholder = catalog.GetString("Password attuale");
            ConfirmPassword.Placeholder = catalog.GetString("Conferma password");
            ContinueButton.ButtonText = catalog.GetString("Continua").ToUpper();
            PasswordMust.Text = catalog.GetString("La Password deve:");
            PasswordLength.HtmlText = catalog.GetString("avere una lunghezza <b>compresa tra 8 e 20 caratteri</b>");
            PasswordRegExp.HtmlText = catalog.GetString("contenere almeno un carattere <b>minuscolo</b>, uno <b>maiuscolo</b>, un carattere <b>numerico</b> e un carattere <b>speciale</b> compreso fra i seguenti _ . ! @ $ * = - ? .");
            PasswordErrorDescription = catalog.GetString("La password non è corretta");
            PasswordNonMatchingDescription = catalog.GetString("Le password non coincidono");
        }

        public override void OnAppearing()
        {
            ContinueButton.OnAppearing();
        }

        public override void OnDisappearing()
        {
            ContinueButton.OnDisappearing();
        }

        public void Configure(KeyboardListener keyboardListener, StatusBarInfo statusBarInfo, SafeAreaInsetsInfo safeAreaInsetsInfo, Messenger messenger, Action<AbsoluteLayout, bool> actOnBack, Func<Task> actOnCreateNewPassword, string passwordRegEx)
        {
            Messenger = messenger;
            ActOnBack = actOnBack;
            ActOnCreateNewPassword = actOnCreateNewPassword;
            PasswordRegEx = passwordRegEx;

            ContinueButton.Configure(keyboardListener, safeAreaInsetsInfo, statusBarInfo, null, HandleContinueButtonTapped);
        }

        public void Initialize()
        {
            _isNavigatingBack = false;

            CurrentPassword.SetError(false);
            Password.SetError(false);
            ConfirmPassword.SetError(false);
            
            CurrentPassword.Text = null;
            Password.Text = null;
            ConfirmPassword.Text = null;

            CurrentPassword.Initialize();
            Password.Initialize();
            ConfirmPassword.Initialize();

            ContinueButton.IsEnabled = false;
        }

        private void HandleBackTapped(object sender, EventArgs e)
        {
            _isNavigatingBack = true;

            CloseKeyboard();

            CurrentPassword.Unfocus();
            Password.Unfocus();
            ConfirmPassword.Unfocus();

            ActOnBack?.Invoke(this, false);
        }

        private void OnBackgroundTapped(object sender, EventArgs e)
        {
            CurrentPassword.Unfocus();
            Password.Unfocus();
            ConfirmPassword.Unfocus();

            HandlePasswordFocused(
                Password,
                new FocusEventArgs(Password, false));

            HandleCurrentPasswordFocused(
                CurrentPassword,
                new FocusEventArgs(CurrentPassword, false));

            HandleConfirmPasswordFocused(
                ConfirmPassword,
                new FocusEventArgs(ConfirmPassword, false));

            CloseKeyboard();
        }

        private void CloseKeyboard()
        {
#if ANDROID
                    Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                    if (activity != null)
                    {
                        InputMethodManager inputMethodManager = activity.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
                        IBinder windowToken = activity.Window?.DecorView?.WindowToken;
                        if (windowToken != null && inputMethodManager != null)
                        {
                            inputMethodManager.HideSoftInputFromWindow(windowToken, 0);
                        }
                    }
#endif
        }

        private void HandleInputTextChanged(
            object sender,
            TextChangedEventArgs e)
        {
            if (_isNavigatingBack) return;

            var (currentPasswordValid, _) = ValidateCurrentPassword();
            var (passwordValid, _) = ValidatePassword();
            var (confirmPasswordValid, _) = ValidateConfirmPassword();

            bool isValid = passwordValid && confirmPasswordValid && currentPasswordValid;

            if (isValid)
            {
                Messenger?.KillSnackbar();
            }

            ContinueButton.IsEnabled = isValid;
        }

        private async Task HandleContinueButtonTapped()
        {
            if ((BindingContext as SettingsWizardPage.Context)?.ForgetfulCustomer is ForgetfulCustomer customer)
            {
                customer.Password = CurrentPassword.Text;
                customer.NewPassword = Password.Text;
            }

            CurrentPassword.Unfocus();
            Password.Unfocus();
            ConfirmPassword.Unfocus();

            if (ActOnCreateNewPassword != null)
            {
                await ActOnCreateNewPassword();
            }
        }


        private void HandlePasswordFocused(
            object sender,
            FocusEventArgs e)
        {
            if (_isNavigatingBack) return;

            if (e.IsFocused)
            {
                Password.SetError(false);
                return;
            }

            var (passwordValid, message) = ValidatePassword();
            Password.SetError(!passwordValid);

            if (!passwordValid)
            {
                Messenger?.PresentSnackbar(message);
            }
        }

        private void HandleCurrentPasswordFocused(
            object sender,
            FocusEventArgs e)
        {
            if (_isNavigatingBack) return;

            if (e.IsFocused)
            {
                CurrentPassword.SetError(false);
                return;
            }

            var (currentPasswordValid, message) = ValidateCurrentPassword();
            CurrentPassword.SetError(!currentPasswordValid);

            if (!currentPasswordValid)
            {
                Messenger?.PresentSnackbar(message);
            }
        }

        private void HandleConfirmPasswordFocused(
            object sender, 
            FocusEventArgs e)
        {
            if (_isNavigatingBack) return;

            if (e.IsFocused)
            {
                ConfirmPassword.SetError(false);
                return;
            }

            var (confirmPasswordValid, message) = ValidateConfirmPassword();
            ConfirmPassword.SetError(!confirmPasswordValid);

            if (!confirmPasswordValid)
            {
                Messenger?.PresentSnackbar(message);
            }
        }

        private (bool, string) ValidateCurrentPassword()
        {
            var currentPasswordValid = CurrentPassword.Text.IsValidMatch(PasswordRegEx);
            var message = PasswordErrorDescription;

            return (currentPasswordValid, message);
        }

        private (bool, string) ValidatePassword()
        {
            var passwordValid = Password.Text.IsValidMatch(PasswordRegEx);

            var message = PasswordErrorDescription;

            return (passwordValid, message);
        }

        private (bool, string) ValidateConfirmPassword()
        {
            var confirmPasswordValid = Password.Text == ConfirmPassword.Text;
            var message = PasswordNonMatchingDescription;

            return (confirmPasswordValid, message);
        }
    }
}
