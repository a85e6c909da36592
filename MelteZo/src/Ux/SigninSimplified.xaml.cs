using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Autofac;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using MelteZo.Extension;

namespace MelteZo.Ux;

public partial class SigninSimplified : WizardStep, LocalizableElement
{
    private Func<AbsoluteLayout, CandidateCustomer, bool, Task> ActOnLogin
    {
        get => _actOnLogin;
        set
        {
            // Each setter raises a change notification only when the value actually differs.
            if (Equals(_actOnLogin, value))
            {
                return;
            }

            _actOnLogin = value;
            OnPropertyChanged();
        }
    }

    private Action<AbsoluteLayout> ActOnCancel
    {
        get => _actOnCancel;
        set
        {
            if (Equals(_actOnCancel, value))
            {
                return;
            }
            _actOnCancel = value;
            OnPropertyChanged();
        }
    }
    private Action<AbsoluteLayout> ActOnSignout
    {
        get => _actOnSignout;
        set
        {
            if (Equals(_actOnSignout, value))
            {
                return;
            }
            _actOnSignout = value;
            OnPropertyChanged();
        }
    }
    private Action<AbsoluteLayout> ActOnForgotten
    {
        get => _actOnForgotten;
        set
        {
            if (Equals(_actOnForgotten, value))
            {
                return;
            }
            _actOnForgotten = value;
            OnPropertyChanged();
        }
    }
    private Action<AbsoluteLayout> ActOnReenactBiometricLogin
    {
        get => _actOnReenactBiometricLogin;
        set
        {
            if (Equals(_actOnReenactBiometricLogin, value))
            {
                return;
            }
            _actOnReenactBiometricLogin = value;
            OnPropertyChanged();
        }
    }

    private DisplayCustomer? DisplayCustomer
    {
        get => _displayCustomer;
        set
        {
            if (Equals(_displayCustomer, value))
            {
                return;
            }
            _displayCustomer = value;
            OnPropertyChanged();
        }
    }
    private bool CanReenactBiometricLogin
    {
        get => _canReenactBiometricLogin;
        set
        {
            if (_canReenactBiometricLogin == value)
            {
                return;
            }
            _canReenactBiometricLogin = value;
            OnPropertyChanged();
        }
    }

    private string? PasswordErrorDescription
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
    private Messenger? Messenger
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

    private string? PasswordRegEx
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
    private Func<AbsoluteLayout, CandidateCustomer, bool, Task>? _actOnLogin;
    private Action<AbsoluteLayout>? _actOnCancel;
    private Action<AbsoluteLayout>? _actOnSignout;
    private Action<AbsoluteLayout>? _actOnForgotten;
    private Action<AbsoluteLayout>? _actOnReenactBiometricLogin;
    private DisplayCustomer? _displayCustomer;
    private bool _canReenactBiometricLogin;
    private string? _passwordErrorDescription;
    private Messenger? _messenger;
    private string? _passwordRegEx;
    
    public SigninSimplified()
    {
        this.InitializeComponent();
    }

    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        // The same "Accedi" entry supplies both the title and the button. The button copy is
        // upper-cased with the current culture.
        ChangeUser.Text = catalog.GetString("Cambia utente");
        Title.Text = catalog.GetString("Accedi");
        Password.Placeholder = catalog.GetString("Password");
        SignIn.ButtonText = catalog.GetString("Accedi").ToUpper();
        Forgotten.Text = catalog.GetString("Hai dimenticato la Password?");
        // This is the message used by ValidatePassword.
        PasswordErrorDescription = catalog.GetString("La password non è corretta");
    }

    public override void OnAppearing()
    {
        SignIn.OnAppearing();
    }

    public override void OnDisappearing()
    {
        SignIn.OnDisappearing();
    }
    
    public void Configure(Func<AbsoluteLayout, CandidateCustomer, bool, Task> actOnLogin,
        Action<AbsoluteLayout> actOnCancel,
        Action<AbsoluteLayout> actOnForgotten, 
        Action<AbsoluteLayout> actOnSignout, 
        Action<AbsoluteLayout> actOnreenactBiometricLogin,
        KeyboardListener keyboardListener, StatusBarInfo statusBarInfo, SafeAreaInsetsInfo safeAreaInsetsInfo, 
        Messenger messenger, string? passwordRegExp)
    {
        // Until Configure runs, every handler below finds a null callback and does nothing.
        ActOnLogin = actOnLogin;
        ActOnCancel = actOnCancel;
        ActOnForgotten = actOnForgotten;
        ActOnSignout = actOnSignout;
        ActOnReenactBiometricLogin = actOnreenactBiometricLogin;
        Messenger = messenger;
        PasswordRegEx = passwordRegExp;
        
        Password.Initialize(true, false, null, true);

        // HandleLogin becomes the sign-in button's action. The callbacks above must be set before
        // this so the first tap can reach them.
        SignIn.Configure(keyboardListener, safeAreaInsetsInfo, statusBarInfo, null, HandleLogin, true);
    }

    public void Initialize(DisplayCustomer displayCustomer, BiometricAuthenticationType biometricAuthenticationType,
        bool canReenactBiometricLogin) 
    {
        // Clears the error state, resets the button and empties the password so a reused step
        // starts fresh for a new account.
        Password.SetError(false);
        SignIn.Initialize();
        Password.Text = string.Empty;

        DisplayCustomer = displayCustomer;
        // If null is passed, the labels keep whatever the previous account showed.
        if (displayCustomer != null )
        {
            UserInitials.Text = displayCustomer.Initials;
            UserEmail.Text =    displayCustomer.Email;    
            UserFullname.Text = displayCustomer.FullName; 
        }
        
        SetReenactStatus(canReenactBiometricLogin, biometricAuthenticationType);
    }
    
    public void Update(bool canReenactBiometricLogin, BiometricAuthenticationType biometricAuthenticationType)
    {
        SetReenactStatus(canReenactBiometricLogin, biometricAuthenticationType);
    }
    
        
    /// <summary>
    /// The message returned is the localized text set in ApplyLocalization. Until that runs it is
    /// null, so a failed check marks the field without showing a snackbar.
    /// </summary>
    private (bool isValid, string errorMessage) ValidatePassword() =>
            (Password.Text.IsValidMatch( PasswordRegEx ), PasswordErrorDescription);
    

    private void SetReenactStatus(bool canReenactBiometricLogin, BiometricAuthenticationType biometricAuthenticationType)
    {
        // The flag is stored before the switch, so it is already updated when an unknown type
        // throws below.
        CanReenactBiometricLogin = canReenactBiometricLogin;
        switch (biometricAuthenticationType)
        {
            case BiometricAuthenticationType.FaceAuthentication:
            {
                if (canReenactBiometricLogin)
                {
                    Reenact.IsVisible = true;
                    // The image is replaced only when shown; a hidden icon keeps its last source.
                    Reenact.Source = ImageSource.FromFile("biometric_face_id_icon_d");
                }
                else
                {
                    Reenact.IsVisible = false;
                }
                break;
            }
            case BiometricAuthenticationType.FingerprintAuthentication:
            {
                if (canReenactBiometricLogin)
                {
                    Reenact.IsVisible = true;
                    Reenact.Source = ImageSource.FromFile("biometric_finger_print_icon_d");
                }
                else
                {
                    Reenact.IsVisible = false;
                }
                break;
            }
            case BiometricAuthenticationType.NoAuthentication:
            {
                Reenact.IsVisible = false;
                break;
            }
            default:
            {
                // Any new biometric type needs its own case here, or Initialize and Update will
                // throw.
                throw new ArgumentOutOfRangeException(nameof(biometricAuthenticationType), biometricAuthenticationType, null);
            }
        }
    }

    private void HandlePasswordFocused(object? sender, FocusEventArgs e)
    {
        if (e.IsFocused)
        {
            // Gaining focus clears the error so the user can retype. The check runs again on blur.
            Password.SetError(isInError: false);
        }
        else
        {
            var (isValid, errorText) = ValidatePassword();
            Password.SetError(isInError: !isValid);
            if (!isValid && errorText is not null)
            {
                Messenger?.PresentSnackbar(errorText);
            }
        }
    }

    private void HandlePasswordTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Typing only enables or disables sign-in and removes an open snackbar once the text is
        // valid. The error snackbar appears only on blur.
        var isValid = ValidatePassword().isValid;

        if (isValid)
        {
            Messenger?.KillSnackbar();
        }
        SignIn.IsEnabled = isValid;
    }
    
    private async Task HandleLogin()
    {
        // With no remembered account set, a tap on sign-in does nothing.
        if (DisplayCustomer is not null)
        {
            var email = DisplayCustomer.Email;
            var password = Password.Text;
            
            if (ActOnLogin is not null)
            {
                // The login uses the remembered account's email, never typed input, and passes
                // this step as the layout argument.
                await ActOnLogin.Invoke(this, new CandidateCustomer(email, password), false);
            }
        }
    }
    
    private void HandleSignout(object? sender, EventArgs e)
    {
        ActOnSignout?.Invoke(this);
    }
    
    private void HandleCancel(object? sender, EventArgs e)
    {
        ActOnCancel?.Invoke(this);
    }
    
    private void HandleForgotten(object? sender, EventArgs e)
    {
        ActOnForgotten?.Invoke(this);
    }

    private void HandleReenact(object? sender, EventArgs e)
    {
        if (CanReenactBiometricLogin)
        {
            // This checks the stored flag, not the icon's visibility. With NoAuthentication the
            // flag can be true while the icon is hidden.
            ActOnReenactBiometricLogin?.Invoke(this);
        }
    }
    
    private async void OnBackgroundTapped(object? sender, EventArgs e)
    {
        // The keyboard is hidden only when the password has focus. Other background taps are
        // ignored.
        if (Password.IsFocused)
        {
            Password.Unfocus();
            CloseKeyboard();
        }
    }
    
    private void CloseKeyboard()
    {
#if ANDROID
        var activity = Platform.CurrentActivity;

        if (activity != null)
        {
            var inputMethodService = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // The decor view's token is used to hide the soft keyboard for the whole window. If
            // there is no activity, service or token, nothing happens.
            var windowToken = activity.Window?.DecorView?.WindowToken;

            if (windowToken != null && inputMethodService != null)
            {
                inputMethodService.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
            }
        }
#endif
    }

}
