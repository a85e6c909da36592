using Android.App;
using MelteZo.Service.Core;
using Microsoft.Maui.Graphics;

namespace MelteZo.Platforms.Android.Service.Keyboard;

/// <summary>
/// Watches the layout of the activity's window: when the visible frame loses more than 15% of the
/// screen height, the soft keyboard is taken as shown. Frames are in density-independent units.
/// </summary>
public class KeyboardListenerAndroid : KeyboardListener
{
    private const uint KeyboardAnimationDurationMs = 250;

    private Activity Activity { get; }

    private bool _isKeyboardShown;

    public event EventHandler<KeyboardEventArgs> KeyboardWillShow;
    public event EventHandler<KeyboardEventArgs> KeyboardWillHide;

    public KeyboardListenerAndroid(Activity activity)
    {
        Activity = activity;

        // A listener resolved before the activity exists gets no activity; nothing is watched then.
        if (activity != null)
        {
            activity.Window.DecorView.ViewTreeObserver.GlobalLayout += HandleGlobalLayout;
        }
    }

    private void HandleGlobalLayout(object sender, EventArgs e)
    {
        var decorView = Activity.Window.DecorView;
        var visibleFrame = new global::Android.Graphics.Rect();
        decorView.GetWindowVisibleDisplayFrame(visibleFrame);

        var screenHeight = decorView.RootView.Height;
        var keyboardHeight = screenHeight - visibleFrame.Bottom;
        var isKeyboardShown = keyboardHeight > screenHeight * 0.15;

        if (isKeyboardShown == _isKeyboardShown)
        {
            return;
        }
        _isKeyboardShown = isKeyboardShown;

        // For example, at density 3 a keyboard 840 px tall gives a frame 280 high.
        var density = Activity.Resources.DisplayMetrics.Density;
        var keyboardEventArgs = new KeyboardEventArgs
        {
            KeyboardFrame = new Rect(0, visibleFrame.Bottom / density, decorView.Width / density, keyboardHeight / density),
            keyboardAnimationDurationMs = KeyboardAnimationDurationMs
        };

        if (isKeyboardShown)
        {
            KeyboardWillShow?.Invoke(this, keyboardEventArgs);
        }
        else
        {
            KeyboardWillHide?.Invoke(this, keyboardEventArgs);
        }
    }
}
