/*
 * Wraps an inner entry field, an underline and a password toggle defined in the XAML, and forwards
 * its bindable properties to them through propertyChanged callbacks. UpdateLine recomputes the
 * underline's colour and thickness from the error flag, the inner field's focus and the three
 * colour properties. UpdatePasswordToggle recomputes the toggle's text from the password flag and
 * the field's masking. Initialize sets the password mode and the keyboard's return behaviour, and
 * ApplyLocalization replaces the toggle's words. The inner field's events flow back out as this
 * control's events and Text.
 */
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NGettext;

namespace MelteZo.Ux;

/// <summary>
/// An entry with a placeholder and an underline: LineColor at rest, AccentColor while focused,
/// ErrorColor while SetError(true) holds. A password field gets a show/hide toggle beside it.
/// Focus changes and edits of the inner field are raised as EntryFocused and TextChanged, with
/// this control as sender.
/// </summary>
public partial class MaterialEntry : ContentView, LocalizableElement
{
    private bool _isInError;
    /// <summary>
    /// _isPassword records whether the field is a password field at all, while
    /// EntryField.IsPassword records whether its text is masked right now.
    /// </summary>
    private bool _isPassword;
    private Action? _actOnKeyboardDone;
    /// <summary>
    /// Uppercase fallbacks used until ApplyLocalization supplies translated words.
    /// </summary>
    private string _showPasswordText = "MOSTRA";
    private string _hidePasswordText = "NASCONDI";

    public MaterialEntry()
    {
        InitializeComponent();

        // propertyChanged callbacks do not run for default values, so the defaults are pushed into
        // the inner controls by hand.
        EntryField.PlaceholderColor = PlaceholderColor;
        EntryField.TextColor = TextColor;
        EntryField.FontSize = FontSize;
        PasswordToggle.TextColor = AccentColor;
        // Starts unfocused and without error, so the line is LineColor and 1 high.
        UpdateLine( false );
    }

    public event EventHandler<FocusEventArgs>? EntryFocused;

    public event EventHandler<TextChangedEventArgs>? TextChanged;

    public void ApplyLocalization( ICatalog catalog )
    {
        // Uppercased to match the fallback style; the toggle refreshes at once in case it is
        // showing.
        _showPasswordText = catalog.GetString( "Mostra" ).ToUpper();
        _hidePasswordText = catalog.GetString( "Nascondi" ).ToUpper();

        UpdatePasswordToggle();
    }

    /// <summary>
    /// A password field hides its text unless isPasswordVisible, and shows the toggle that
    /// switches between the two. With hasKeyboardDoneButton the keyboard offers a Done key;
    /// actOnKeyboardDone runs when the user presses the keyboard's return or Done key.
    /// </summary>
    public void Initialize( bool isPassword = true, bool isPasswordVisible = false, Action? actOnKeyboardDone = null,
        bool hasKeyboardDoneButton = false )
    {
        _isPassword = isPassword;
        _actOnKeyboardDone = actOnKeyboardDone;

        // Masking is on only for a password field not asked to start visible; a non-password field
        // is never masked.
        EntryField.IsPassword = isPassword && !isPasswordVisible;
        EntryField.ReturnType = hasKeyboardDoneButton ? ReturnType.Done : ReturnType.Default;

        UpdatePasswordToggle();
        // The line is redrawn against the field's current focus, since Initialize may run after
        // the field already has focus.
        UpdateLine( EntryField.IsFocused );
    }

    /// <summary>
    /// The error colour stays on the underline, focused or not, until SetError(false).
    /// </summary>
    public void SetError( bool isInError )
    {
        _isInError = isInError;

        UpdateLine( EntryField.IsFocused );
    }

    /// <summary>
    /// Focus lives in the inner field, so these read and drop its focus.
    /// </summary>
    public new bool IsFocused => EntryField.IsFocused;

    /// <summary>
    /// Like IsFocused, new only hides the inherited member: a caller holding this control as a
    /// VisualElement reaches the base member, not the inner field.
    /// </summary>
    public new void Unfocus() => EntryField.Unfocus();

    private void UpdateLine( bool isEntryFocused )
    {
        // Error wins over focus: in error and focused gives ErrorColor 2 high; focused only gives
        // AccentColor 2 high; neither gives LineColor 1 high.
        Line.Color = _isInError ? ErrorColor : isEntryFocused ? AccentColor : LineColor;
        Line.HeightRequest = _isInError || isEntryFocused ? 2 : 1;
    }

    private void UpdatePasswordToggle()
    {
        PasswordToggle.IsVisible = _isPassword;
        // The text names the action, not the state: while masked it offers to show (MOSTRA by
        // default), and while visible it offers to hide.
        PasswordToggle.Text = EntryField.IsPassword ? _showPasswordText : _hidePasswordText;
    }

    /// <summary>
    /// Wired to both Focused and Unfocused in the XAML; e.IsFocused tells which one fired.
    /// </summary>
    private void HandleEntryFieldFocused( object sender, FocusEventArgs e )
    {
        UpdateLine( e.IsFocused );
        EntryFocused?.Invoke( this, e );
    }

    private void HandleEntryFieldTextChanged( object sender, TextChangedEventArgs e )
    {
        // Mirrors the inner field's edit into Text before raising TextChanged, so two-way bindings
        // already hold the new value when handlers run.
        Text = e.NewTextValue;
        TextChanged?.Invoke( this, e );
    }

    private void HandleEntryFieldCompleted( object sender, EventArgs e )
    {
        // Runs when the return key completes the field, whatever the ReturnType, and does nothing
        // when no action was given.
        _actOnKeyboardDone?.Invoke();
    }

    private void HandlePasswordToggleTapped( object sender, TappedEventArgs e )
    {
        // Flips masking only; _isPassword stays as it is, so the toggle remains visible.
        EntryField.IsPassword = !EntryField.IsPassword;

        UpdatePasswordToggle();
    }

    #region Bindable properties

    /// <summary>
    /// Two-way: the inner field's edits come back here.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof( Text ), typeof( string ), typeof( MaterialEntry ), string.Empty, BindingMode.TwoWay,
        propertyChanged: ( bindable, _, newVal ) =>
        {
            var entry = ( ( MaterialEntry )bindable ).EntryField;

            // Ordinal comparison skips the write when the field already shows the value, which
            // stops the round trip with HandleEntryFieldTextChanged.
            if ( !string.Equals( entry.Text, ( string? )newVal, StringComparison.Ordinal ) )
            {
                entry.Text = ( string? )newVal;
            }
        }
    );

    public string? Text
    {
        get => ( string? )GetValue( TextProperty );
        set => SetValue( TextProperty, value );
    }

    /// <summary>
    /// No default is given, so the inner field's placeholder stays as the XAML left it until a
    /// value is set.
    /// </summary>
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
        nameof( Placeholder ), typeof( string ), typeof( MaterialEntry ),
        propertyChanged: ( bindable, _, newVal ) => ( ( MaterialEntry )bindable ).EntryField.Placeholder = ( string )newVal
    );

    public string Placeholder
    {
        get => ( string )GetValue( PlaceholderProperty );
        set => SetValue( PlaceholderProperty, value );
    }

    public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(
        nameof( PlaceholderColor ), typeof( Color ), typeof( MaterialEntry ), Color.FromArgb( "#80696C6F" ),
        propertyChanged: ( bindable, _, newVal ) => ( ( MaterialEntry )bindable ).EntryField.PlaceholderColor = ( Color )newVal
    );

    public Color PlaceholderColor
    {
        get => ( Color )GetValue( PlaceholderColorProperty );
        set => SetValue( PlaceholderColorProperty, value );
    }

    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
        nameof( TextColor ), typeof( Color ), typeof( MaterialEntry ), Color.FromArgb( "#FF1D204C" ),
        propertyChanged: ( bindable, _, newVal ) => ( ( MaterialEntry )bindable ).EntryField.TextColor = ( Color )newVal
    );

    public Color TextColor
    {
        get => ( Color )GetValue( TextColorProperty );
        set => SetValue( TextColorProperty, value );
    }

    public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
        nameof( FontFamily ), typeof( string ), typeof( MaterialEntry ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            var materialEntry = ( MaterialEntry )bindable;
            materialEntry.EntryField.FontFamily = ( string )newVal;
            // The toggle shares the font family so its words match the field.
            materialEntry.PasswordToggle.FontFamily = ( string )newVal;
        }
    );

    public string FontFamily
    {
        get => ( string )GetValue( FontFamilyProperty );
        set => SetValue( FontFamilyProperty, value );
    }

    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
        nameof( FontSize ), typeof( double ), typeof( MaterialEntry ), ( double )16,
        propertyChanged: ( bindable, _, newVal ) => ( ( MaterialEntry )bindable ).EntryField.FontSize = ( double )newVal
    );

    public double FontSize
    {
        get => ( double )GetValue( FontSizeProperty );
        set => SetValue( FontSizeProperty, value );
    }

    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
        nameof( Keyboard ), typeof( Keyboard ), typeof( MaterialEntry ), Keyboard.Default,
        propertyChanged: ( bindable, _, newVal ) => ( ( MaterialEntry )bindable ).EntryField.Keyboard = ( Keyboard )newVal
    );

    public Keyboard Keyboard
    {
        get => ( Keyboard )GetValue( KeyboardProperty );
        set => SetValue( KeyboardProperty, value );
    }

    /// <summary>
    /// Changing this colour or ErrorColor only reruns UpdateLine, which reads the colour properties
    /// directly.
    /// </summary>
    public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
        nameof( LineColor ), typeof( Color ), typeof( MaterialEntry ), Color.FromArgb( "#FF8C8C8C" ),
        propertyChanged: ( bindable, _, _ ) => ( ( MaterialEntry )bindable ).UpdateLine( ( ( MaterialEntry )bindable ).EntryField.IsFocused )
    );

    public Color LineColor
    {
        get => ( Color )GetValue( LineColorProperty );
        set => SetValue( LineColorProperty, value );
    }

    public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(
        nameof( AccentColor ), typeof( Color ), typeof( MaterialEntry ), Color.FromArgb( "#FF3FA8F4" ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            var materialEntry = ( MaterialEntry )bindable;
            // The accent also colours the toggle's text, and the line is redrawn in case it is
            // showing the accent.
            materialEntry.PasswordToggle.TextColor = ( Color )newVal;
            materialEntry.UpdateLine( materialEntry.EntryField.IsFocused );
        }
    );

    public Color AccentColor
    {
        get => ( Color )GetValue( AccentColorProperty );
        set => SetValue( AccentColorProperty, value );
    }

    public static readonly BindableProperty ErrorColorProperty = BindableProperty.Create(
        nameof( ErrorColor ), typeof( Color ), typeof( MaterialEntry ), Color.FromArgb( "#FFF03A47" ),
        propertyChanged: ( bindable, _, _ ) => ( ( MaterialEntry )bindable ).UpdateLine( ( ( MaterialEntry )bindable ).EntryField.IsFocused )
    );

    public Color ErrorColor
    {
        get => ( Color )GetValue( ErrorColorProperty );
        set => SetValue( ErrorColorProperty, value );
    }

    #endregion
}
