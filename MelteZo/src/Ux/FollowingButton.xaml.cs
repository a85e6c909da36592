using MelteZo.Service.Core;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

/// <summary>
/// A full-width button at the bottom of a page that follows the soft keyboard: while the keyboard
/// is shown it rises to sit on it, and it returns when the keyboard hides. A tap runs the
/// configured callback; further taps are ignored until its task completes.
/// </summary>
public partial class FollowingButton : ContentView
{
    private KeyboardListener? _keyboardListener;
    private SafeAreaInsetsInfo? _safeAreaInsetsInfo;
    private StatusBarInfo? _statusBarInfo;
    private Action<bool, double, uint>? _actOnKeyboardStateChanged;
    private Func<Task>? _buttonTapped;
    private bool _isSubscribed;
    private bool _isActing;

    public FollowingButton()
    {
        InitializeComponent();

        InnerButton.FontSize = ButtonFontSize;
    }

    /// <summary>
    /// actOnKeyboardStateChanged gets (keyboard opening, units the button rises, animation
    /// duration in ms), so a page can move its own content along. The XAML may already mark an
    /// authentication context; the argument can only add it.
    /// </summary>
    public void Configure(KeyboardListener? keyboardListener, SafeAreaInsetsInfo? safeAreaInsetsInfo,
        StatusBarInfo? statusBarInfo, Action<bool, double, uint>? actOnKeyboardStateChanged = null,
        Func<Task>? buttonTapped = null, bool isAuthenticationContext = false)
    {
        _keyboardListener = keyboardListener;
        _safeAreaInsetsInfo = safeAreaInsetsInfo;
        _statusBarInfo = statusBarInfo;
        _actOnKeyboardStateChanged = actOnKeyboardStateChanged;
        _buttonTapped = buttonTapped;

        if (isAuthenticationContext)
        {
            IsAuthenticationContext = true;
        }
    }

    /// <summary>
    /// Puts the button back in its place and lets taps through again.
    /// </summary>
    public void Initialize()
    {
        _isActing = false;
        TranslationY = 0;
    }

    public void OnAppearing()
    {
        if (_keyboardListener == null || _isSubscribed)
        {
            return;
        }

        _keyboardListener.KeyboardWillShow += HandleKeyboardWillShow;
        _keyboardListener.KeyboardWillHide += HandleKeyboardWillHide;
        _isSubscribed = true;
    }

    public void OnDisappearing()
    {
        if (_keyboardListener != null && _isSubscribed)
        {
            _keyboardListener.KeyboardWillShow -= HandleKeyboardWillShow;
            _keyboardListener.KeyboardWillHide -= HandleKeyboardWillHide;
            _isSubscribed = false;
        }

        TranslationY = 0;
    }

    /// <summary>
    /// The keyboard frame is in window units, the button's bounds in page units. A page starts
    /// below the status bar (or the safe area's top inset, if larger); an authentication step is
    /// shown full screen, from the window's top. The button rises by as much as the keyboard
    /// covers of it, e.g. a button ending at 800 in the window and a keyboard from 520 give 280.
    /// </summary>
    private double GetUnitsToTranslate(KeyboardEventArgs e)
    {
        var pageTop = 0d;

        if (!IsAuthenticationContext)
        {
            var statusBarHeight = _statusBarInfo?.GetStatusBarHeight() ?? 0;
            var topInset = _safeAreaInsetsInfo?.GetSafeAreaInsetsInfo().Top ?? 0;
            pageTop = Math.Max(statusBarHeight, topInset);
        }

        var yInPage = 0d;
        for (Element? element = this; element is VisualElement visualElement and not Page; element = element.Parent)
        {
            yInPage += visualElement.Y;
        }

        return Math.Max(0, pageTop + yInPage + Height - e.KeyboardFrame.Y);
    }

    private async void HandleKeyboardWillShow(object? sender, KeyboardEventArgs e)
    {
        var unitsToTranslate = GetUnitsToTranslate(e);

        _actOnKeyboardStateChanged?.Invoke(true, unitsToTranslate, e.keyboardAnimationDurationMs);
        await this.TranslateTo(0, -unitsToTranslate, e.keyboardAnimationDurationMs);
    }

    private async void HandleKeyboardWillHide(object? sender, KeyboardEventArgs e)
    {
        _actOnKeyboardStateChanged?.Invoke(false, 0, e.keyboardAnimationDurationMs);
        await this.TranslateTo(0, 0, e.keyboardAnimationDurationMs, Easing.SinOut);
    }

    private async void HandleButtonClicked(object sender, EventArgs e)
    {
        if (_isActing || _buttonTapped == null)
        {
            return;
        }

        _isActing = true;
        try
        {
            await _buttonTapped();
        }
        finally
        {
            _isActing = false;
        }
    }

    #region Bindable properties

    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(
        nameof(ButtonText), typeof(string), typeof(FollowingButton),
        propertyChanged: (bindable, _, newVal) => ((FollowingButton)bindable).InnerButton.Text = (string)newVal);

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(
        nameof(ButtonStyle), typeof(Style), typeof(FollowingButton),
        propertyChanged: (bindable, _, newVal) => ((FollowingButton)bindable).InnerButton.Style = (Style)newVal);

    public Style ButtonStyle
    {
        get => (Style)GetValue(ButtonStyleProperty);
        set => SetValue(ButtonStyleProperty, value);
    }

    /// <summary>
    /// Set on the button itself, so it wins over a font size in ButtonStyle.
    /// </summary>
    public static readonly BindableProperty ButtonFontSizeProperty = BindableProperty.Create(
        nameof(ButtonFontSize), typeof(double), typeof(FollowingButton), 14d,
        propertyChanged: (bindable, _, newVal) => ((FollowingButton)bindable).InnerButton.FontSize = (double)newVal);

    public double ButtonFontSize
    {
        get => (double)GetValue(ButtonFontSizeProperty);
        set => SetValue(ButtonFontSizeProperty, value);
    }

    /// <summary>
    /// Enables the inner button alone; IsEnabled of the whole control disables it too.
    /// </summary>
    public static readonly BindableProperty ButtonIsEnabledProperty = BindableProperty.Create(
        nameof(ButtonIsEnabled), typeof(bool), typeof(FollowingButton), true,
        propertyChanged: (bindable, _, newVal) => ((FollowingButton)bindable).InnerButton.IsEnabled = (bool)newVal);

    public bool ButtonIsEnabled
    {
        get => (bool)GetValue(ButtonIsEnabledProperty);
        set => SetValue(ButtonIsEnabledProperty, value);
    }

    public static readonly BindableProperty IsAuthenticationContextProperty = BindableProperty.Create(
        nameof(IsAuthenticationContext), typeof(bool), typeof(FollowingButton), false);

    public bool IsAuthenticationContext
    {
        get => (bool)GetValue(IsAuthenticationContextProperty);
        set => SetValue(IsAuthenticationContextProperty, value);
    }

    #endregion
}
