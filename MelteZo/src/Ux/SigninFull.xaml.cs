using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Views.InputMethods;
using CommunityToolkit.Maui.Views;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using Microsoft.Maui.ApplicationModel;

namespace MelteZo.Ux;

public partial class SigninFull: WizardStep, LocalizableElement
{
    private Func<AbsoluteLayout, CandidateCustomer, bool, Task>? _actOnLogin;
    private Action<AbsoluteLayout>? _actOnCancel;
    private Action<AbsoluteLayout>? _actOnForgotten;
    private Action<AbsoluteLayout>? _actOnSignup;
    private Messenger? _messenger;
    private string? _passwordRegEx;
    private string? _emailErrorDescription;
    private string? _passwordErrorDescription;


    private Func<AbsoluteLayout, CandidateCustomer, bool, Task>? ActOnLogin
    {
        get => _actOnLogin;
        set
        {
            // Delegate equality compares target and method, so assigning the same handler again
            // raises no change notification.
            if ( Equals( _actOnLogin, value ) )
                return;

            _actOnLogin = value;
            OnPropertyChanged();
        }
    }


    private Action<AbsoluteLayout>? ActOnCancel
    {
        get => _actOnCancel;
        set
        {
            if ( Equals( _actOnCancel, value ) )
                return;

            _actOnCancel = value;
            OnPropertyChanged();
        }
    }


    private Action<AbsoluteLayout>? ActOnForgotten
    {
        get => _actOnForgotten;
        set
        {
            if ( Equals( _actOnForgotten, value ) )
                return;

            _actOnForgotten = value;
            OnPropertyChanged();
        }
    }


    private Action<AbsoluteLayout>? ActOnSignup
    {
        get => _actOnSignup;
        set
        {
            if ( Equals( _actOnSignup, value ) )
                return;

            _actOnSignup = value;
            OnPropertyChanged();
        }
    }


    private Messenger? Messenger
    {
        get => _messenger;
        set
        {
            if ( Equals( _messenger, value ) )
                return;

            _messenger = value;
            OnPropertyChanged();
        }
    }


    private string? PasswordRegEx
    {
        get => _passwordRegEx;
        set
        {
            // Ordinal comparison means only an exact character change raises a notification.
            if ( string.Equals( _passwordRegEx, value, StringComparison.Ordinal ) )
                return;

            _passwordRegEx = value;
            OnPropertyChanged();
        }
    }


    private string? EmailErrorDescription
    {
        get => _emailErrorDescription;
        set
        {
            if ( string.Equals( _emailErrorDescription, value, StringComparison.Ordinal ) )
                return;

            _emailErrorDescription = value;
            OnPropertyChanged();
        }
    }


    private string? PasswordErrorDescription
    {
        get => _passwordErrorDescription;
        set
        {
            if ( string.Equals( _passwordErrorDescription, value, StringComparison.Ordinal ) )
                return;

            _passwordErrorDescription = value;
            OnPropertyChanged();
        }
    }


    public SigninFull ()
	{
		InitializeComponent();
    }

    public void ApplyLocalization( NGettext.ICatalog catalog )
    {
        Title.Text = catalog.GetString( "Accedi" );
        // The button reuses the title's translation, upper-cased.
        SignIn.ButtonText = catalog.GetString( "Accedi" ).ToUpper();
        // The trailing space separates this Span from the following "Registrati" Span.
        VeltalixAccount.Text = catalog.GetString( "Non hai un account Veltalix? " );
        SignUp.Text = catalog.GetString( "Registrati" );
        Forgotten.Text = catalog.GetString( "Hai dimenticato la Password?" );
        Password.Placeholder = catalog.GetString( "Password" );
        Email.Placeholder = catalog.GetString( "Indirizzo email" );
        EmailErrorDescription = catalog.GetString( "L\'email non è corretta" );
        PasswordErrorDescription = catalog.GetString( "La password non è corretta" );

        Password.ApplyLocalization( catalog );
        Email.ApplyLocalization( catalog );
    }

    public override void OnAppearing()
    {
        SignIn.OnAppearing();
    }


    public override void OnDisappearing()
    {
        SignIn.OnDisappearing();
    }


    public void Configure(
        Func<AbsoluteLayout, CandidateCustomer, bool, Task>? actOnLogin,
        Action<AbsoluteLayout>? actOnCancel,
        Action<AbsoluteLayout>? actOnForgotten,
        Action<AbsoluteLayout>? actOnSignup,
        KeyboardListener keyboardListener,
        StatusBarInfo statusBarInfo,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        Messenger messenger,
        string passwordRegExp )
    {
        ActOnLogin = actOnLogin;
        ActOnCancel = actOnCancel;
        ActOnForgotten = actOnForgotten;
        ActOnSignup = actOnSignup;

        Messenger = messenger;

        PasswordRegEx = passwordRegExp;

        // The keyboard and sign-in handlers are handed to the button, which invokes them.
        SignIn.Configure(
            keyboardListener,
            safeAreaInsetsInfo,
            statusBarInfo,
            ActOnKeyboardStateChanged,
            HandleLoginWithRememberMe,
            isAuthenticationContext: true );
    }
    public void Initialize()
    {
        Email.SetError( false );
        Password.SetError( false );

        SignIn.Initialize();
        // This is set after SignIn.Initialize so that the button starts disabled whatever
        // Initialize leaves behind. Only HandleInputTextChanged enables it again.
        SignIn.IsEnabled = false;

        Email.Text = string.Empty;
        Password.Text = string.Empty;

        Email.Initialize( isPassword: false, isPasswordVisible: false );
        Password.Initialize();
    }


    private async Task HandleLoginWithRememberMe()
    {
        var emailAddress = Email.Text;
        var password = Password.Text;

        // The third argument is always true here. When no callback is configured, pressing sign-in
        // does nothing.
        if ( ActOnLogin != null )
            await ActOnLogin( this, new CandidateCustomer( emailAddress, password ), true );
    }


    private void HandleCancel( object sender, EventArgs e )
    {
        // The cancel callback runs first and the keyboard is hidden after it.
        ActOnCancel?.Invoke( this );
        CloseKeyboard();
    }


    private void HandleForgotten( object sender, EventArgs e )
    {
        ActOnForgotten?.Invoke( this );
    }


    private void HandleSignUp( object sender, EventArgs e )
    {
        ActOnSignup?.Invoke( this );
    }

    private void HandleInputTextChanged( object sender, TextChangedEventArgs e )
    {
        // Both fields are checked on every keystroke in either one. Sign-in is enabled only while
        // both are valid, and the snackbar is dismissed as soon as they are.
        var isEmailValid = ValidateEmail().isValid;
        var isPasswordValid = ValidatePassword().isValid;

        var isValid = isEmailValid && isPasswordValid;

        if ( isValid )
            Messenger?.KillSnackbar();

        SignIn.IsEnabled = isValid;
    }


    private void HandleEmailFocused( object sender, FocusEventArgs e )
    {
        // An error is cleared on entering a field and only shown again when the field loses focus.
        if ( e.IsFocused )
        {
            Email.SetError( false );
            return;
        }

        var (isValid, errorDescription) = ValidateEmail();
        Email.SetError( !isValid );

        if ( !isValid && ( Messenger is not null ) )
            Messenger.PresentSnackbar( errorDescription ?? string.Empty );
    }


    private void HandlePasswordFocused( object sender, FocusEventArgs e )
    {
        if ( e.IsFocused )
        {
            Password.SetError( false );
            return;
        }

        var (isValid, errorDescription) = ValidatePassword();
        Password.SetError( !isValid );

        if ( !isValid )
            Messenger?.PresentSnackbar( errorDescription ?? string.Empty );
    }


    private (bool isValid, string? errorDescription) ValidateEmail()
    {
        // The description is returned even when the email is valid. Callers use it only when the
        // check fails.
        return ( Email.Text.IsValidEmail(), EmailErrorDescription );
    }


    private (bool isValid, string? errorDescription) ValidatePassword()
    {
        return ( Password.Text.IsValidMatch( PasswordRegEx ), PasswordErrorDescription );
    }


    private async void ActOnKeyboardStateChanged( bool keyboardOpening, double pixelsToTranslate, uint keyboardAnimationDurationMs )
    {
        var tasks = new List<Task<bool>>();

        if ( keyboardOpening )
        {
            // The form rises by only half the keyboard height, while the sign-up label below rises
            // by the full height.
            var maxOffset = pixelsToTranslate / 2;

            // Clamp the lift so the form never moves above its parent's top edge. With 600 px to
            // translate and the form at Y = 250, half the keyboard is 300, which becomes 250, so
            // the form ends at Y = 0.
            if ( maxOffset >= FormContainer.Y )
                maxOffset -= ( maxOffset - FormContainer.Y );

            var translateForm = FormContainer.TranslateTo( 0, -maxOffset, keyboardAnimationDurationMs );
            tasks.Add( translateForm );

            var translateSignUp = SignUpContainer.TranslateTo( 0, -pixelsToTranslate, keyboardAnimationDurationMs );
            tasks.Add( translateSignUp );
        }
        else
        {
            // Closing returns both containers to their layout position with SinOut easing. Opening
            // uses the default easing.
            var translateForm = FormContainer.TranslateTo( 0, 0, keyboardAnimationDurationMs, Easing.SinOut );
            var translateSignUp = SignUpContainer.TranslateTo( 0, 0, keyboardAnimationDurationMs, Easing.SinOut );

            tasks.Add( translateForm );
            tasks.Add( translateSignUp );
        }

        await Task.WhenAll( tasks );
    }


    private async void OnBackgroundTapped( object sender, EventArgs e )
    {
        if ( Password.IsFocused || Email.IsFocused )
        {
            Password.Unfocus();
            Email.Unfocus();

            // The keyboard is hidden only after both fields have unfocused and 100 ms have passed.
            await Task.Delay( 100 );
            CloseKeyboard();
        }
    }


    private void CloseKeyboard()
    {
#if ANDROID
        var androidActivity = Platform.CurrentActivity;

        if ( androidActivity != null )
        {
            var inputMethodManager = androidActivity.GetSystemService( Context.InputMethodService ) as InputMethodManager;

            // HideSoftInputFromWindow needs a window token. Without an activity, window or token,
            // the keyboard is left as it is.
            var token = androidActivity.Window?.DecorView?.WindowToken;

            if ( ( token != null ) && ( inputMethodManager != null ) )
                _ = inputMethodManager.HideSoftInputFromWindow( token, 0 );
        }
#endif
    }
}
