/*
 * Wraps an inner entry field in a reusable view that draws an underline and can show a tappable
 * icon. While the field has focus, an accent line replaces the plain line. Each styling bindable
 * property forwards its new value into one named child element through its change callback.
 * Initialize sets whether the icon shows and which action a tap runs; until it is called, taps do
 * nothing. The focus handler, the text-change handler and Initialize all route through
 * AdaptElements, which keeps the underline and icon in step with the field's focus.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using MelteZo.Core;
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class MaterialEntryActionable : ContentView, LocalizableElement
{
    /// <summary>
    /// Backing fields for the private change-notifying properties below; the first two stay false
    /// and null until Initialize assigns them.
    /// </summary>
    private bool _hasIconAction;
    private Action? _actOnEntryIconTapped;
    private bool _isSelfInteraction;

    public MaterialEntryActionable()
    {
        // Must run before anything touches EntryField, EntryIcon, Line or AccentLine, because it
        // creates those named children from the XAML.
        InitializeComponent();
    }

    public void ApplyLocalization( NGettext.ICatalog catalog )
    {
    }

    public void Configure()
    {
    }

    /// <summary>
    /// Can be called more than once; each call overwrites the icon flag and the tap action, then
    /// reapplies visibility.
    /// </summary>
    public void Initialize( bool hasIconAction, Action actOnEntryIconTapped )
    {
        HasIconAction = hasIconAction;
        ActOnEntryIconTapped = actOnEntryIconTapped;

        // Passes the field's current focus rather than assuming it is unfocused, so calling this
        // while the field already has focus shows the accent line at once.
        AdaptElements( EntryField.IsFocused );
    }

    /// <summary>
    /// Icon visibility is refreshed on every call, and exactly one underline element ends up
    /// visible. For example, a focused field gives Line hidden and AccentLine shown, and an
    /// unfocused field gives the reverse.
    /// </summary>
    private void AdaptElements( bool isEntryFocused )
    {
        EntryIcon.IsVisible = HasIconAction;

        if ( !isEntryFocused )
        {
            AccentLine.IsVisible = false;
            Line.IsVisible = true;

            return;
        }

        Line.IsVisible = false;
        AccentLine.IsVisible = true;
    }

    /// <summary>
    /// Being async void, the handler returns to the framework at once. After the 250 ms delay it
    /// still acts on e.IsFocused as it was when the event fired, not on the field's focus at that
    /// later moment.
    /// </summary>
    private async void HandleEntryFieldFocused( object sender, FocusEventArgs e )
    {
        await Task.Delay( 250 );

        // While IsSelfInteraction is set, focus changes do not restyle the underline. A loss of
        // focus is answered by focusing the field again, and the next gain of focus clears the
        // flag so later events restyle normally.
        if ( IsSelfInteraction )
        {
            if ( !e.IsFocused )
            {
                EntryField.Focus(); // Workaround: https://github.com/dotnet/maui/issues/9337
            }
            else
            {
                IsSelfInteraction = false;
            }
        }
        else
        {
            AdaptElements( e.IsFocused );
        }
    }

    private void HandleEntryFieldTextChanged( object sender, TextChangedEventArgs e )
    {
        // Restyles first, then re-raises the event with this view as sender, so subscribers see
        // the composite control rather than the inner field.
        AdaptElements( EntryField.IsFocused );
        TextChanged?.Invoke( this, e );
    }

    private void HandleEntryIconTapped( object sender, EventArgs e )
    {
        ArgumentNullException.ThrowIfNull( sender );
        ArgumentNullException.ThrowIfNull( e );

        // If Initialize has not run, the action is null and the tap does nothing.
        ActOnEntryIconTapped?.Invoke();
    }

    /// <summary>
    /// Each property's change callback copies the new value into one child element, and the wrapper
    /// setter skips equal values before calling SetValue. The default value does not trigger the
    /// callback, so the child keeps its XAML value until the property is set.
    /// </summary>
    public static readonly BindableProperty KeyboardTypeProperty = BindableProperty.Create(
        nameof( KeyboardType ), typeof( Keyboard ), typeof( MaterialEntryActionable ), defaultValue: Keyboard.Default,
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryField.Keyboard = ( Keyboard )newVal;
        }
    );

    public Keyboard KeyboardType
    {
        get => ( Keyboard )GetValue( KeyboardTypeProperty );

        set
        {
            if ( Equals( KeyboardType, value ) )
            {
                return;
            }

            SetValue( KeyboardTypeProperty, value );
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// No default value is given, so Icon reads as null until it is set. The ordinal comparison
    /// means values that differ only in case still count as a change.
    /// </summary>
    public static readonly BindableProperty IconProperty = BindableProperty.Create(
        nameof( Icon ), typeof( string ), typeof( MaterialEntryActionable ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryIcon.Source = ( string )newVal ;
        }
    );

    public string Icon
    {
        get => ( string )GetValue( IconProperty );

        set
        {
            if ( string.Equals( Icon, value, StringComparison.Ordinal ) )
            {
                return;
            }

            SetValue( IconProperty, value );
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
        nameof( FontFamily ), typeof( string ), typeof( MaterialEntryActionable ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryField.FontFamily = ( string )newVal;
        }
    );

    public string FontFamily
    {
        get => ( string )GetValue( FontFamilyProperty );

        set
        {
            if ( string.Equals( FontFamily, value, StringComparison.Ordinal ) )
            {
                return;
            }

            SetValue( FontFamilyProperty, value );
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(
        nameof( PlaceholderColor ), typeof( Color ), typeof( MaterialEntryActionable ),
        defaultValue: Color.FromArgb( "#80696C6F" ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryField.PlaceholderColor = ( Color )newVal;
        }
    );

    public Color PlaceholderColor
    {
        get => ( Color )GetValue( PlaceholderColorProperty );

        set
        {
            if ( Equals( PlaceholderColor, value ) )
            {
                return;
            }

            SetValue( PlaceholderColorProperty, value );
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This is a read-only pass-through to the inner field, not a bindable property, so it cannot
    /// be a binding target and raises no change notification of its own; use TextChanged to follow
    /// edits.
    /// </summary>
    public string Text => EntryField.Text;

    /// <summary>
    /// Binds TwoWay by default, so a plain binding to Placeholder also writes back to its source
    /// when the value changes here.
    /// </summary>
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
        nameof( Placeholder ), typeof( string ), typeof( MaterialEntryActionable ), defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryField.Placeholder = ( string )newVal;
        }
    );

    public string Placeholder
    {
        get => ( string )GetValue( PlaceholderProperty );

        set
        {
            if ( string.Equals( Placeholder, value, StringComparison.Ordinal ) )
            {
                return;
            }

            SetValue( PlaceholderProperty, value );
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
        nameof( TextColor ), typeof( Color ), typeof( MaterialEntryActionable ), defaultValue: Color.FromArgb( "#FF1D204C" ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryField.TextColor = ( Color )newVal;
        }
    );

    public Color TextColor
    {
        get => ( Color )GetValue( TextColorProperty );

        set
        {
            if ( Equals( TextColor, value ) )
            {
                return;
            }

            SetValue( TextColorProperty, value );
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
        nameof( LineColor ), typeof( Color ), typeof( MaterialEntryActionable ), defaultValue: Color.FromArgb( "#FF8C8C8C" ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).Line.BackgroundColor = ( Color )newVal;
        }
    );

    public Color LineColor
    {
        get => ( Color )GetValue( LineColorProperty );

        set
        {
            if ( Equals( LineColor, value ) )
            {
                return;
            }

            SetValue( LineColorProperty, value );
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The default is cast to double because BindableProperty.Create rejects a default whose type
    /// differs from the declared type; a bare 12 would be boxed as int.
    /// </summary>
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
        nameof( FontSize ), typeof( double ), typeof( MaterialEntryActionable ), defaultValue: ( double )12,
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).EntryField.FontSize = ( double )newVal;
        }
    );

    public double FontSize
    {
        get => ( double )GetValue( FontSizeProperty );

        set
        {
            // Exact comparison: 12 and 12.0 match and are skipped, but 12.0001 counts as a change.
            if ( FontSize == value )
            {
                return;
            }

            SetValue( FontSizeProperty, value );
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(
        nameof( AccentColor ), typeof( Color ), typeof( MaterialEntryActionable ), defaultValue: Color.FromArgb( "#FF3FA8F4" ),
        propertyChanged: ( bindable, _, newVal ) =>
        {
            ( ( MaterialEntryActionable )bindable ).AccentLine.BackgroundColor = ( Color )newVal;
        }
    );

    public Color AccentColor
    {
        get => ( Color )GetValue( AccentColorProperty );

        set
        {
            if ( Equals( AccentColor, value ) )
            {
                return;
            }

            SetValue( AccentColorProperty, value );
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Raised after every text change of the inner field, once the underline has been updated.
    /// </summary>
    public event EventHandler<TextChangedEventArgs>? TextChanged;

    private bool HasIconAction
    {
        get => _hasIconAction;
        set
        {
            if ( _hasIconAction == value )
            {
                return;
            }

            _hasIconAction = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Equals on delegates compares target and method, so a new delegate for the same method on the
    /// same object counts as unchanged and raises no notification.
    /// </summary>
    private Action? ActOnEntryIconTapped
    {
        get => _actOnEntryIconTapped;
        set
        {
            if ( Equals( _actOnEntryIconTapped, value ) )
            {
                return;
            }

            _actOnEntryIconTapped = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Read by HandleEntryFieldFocused; while true, the field is refocused when it loses focus
    /// instead of having its underline restyled.
    /// </summary>
    private bool IsSelfInteraction
    {
        get => _isSelfInteraction;
        set
        {
            if ( _isSelfInteraction == value )
            {
                return;
            }

            _isSelfInteraction = value;
            OnPropertyChanged();
        }
    }
}
