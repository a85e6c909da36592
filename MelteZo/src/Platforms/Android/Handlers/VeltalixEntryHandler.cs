#if ANDROID
using AndroidX.AppCompat.Widget;
using Android.Views.InputMethods;
using MelteZo.Ux;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

namespace MelteZo.Platforms.Android.Handlers;

/// <summary>
/// Applies VeltalixEntry cursor, highlight and selection-handle styling, and hides the keyboard when
/// focus is lost.
/// </summary>
public class VeltalixEntryHandler : EntryHandler
{
    private AppCompatEditText _nativeEntry;

    /// <summary>
    /// The stored view is what the styling methods below use, so they need this to have run first.
    /// </summary>
    protected override AppCompatEditText CreatePlatformView()
    {
        _nativeEntry = new AppCompatEditText(Context);
        return _nativeEntry;
    }

    protected override void ConnectHandler(AppCompatEditText platformView)
    {
        // Base setup runs first so the native view is connected before styling is applied.
        base.ConnectHandler(platformView);
        SetCursorColor();
        SetHighlightColor(VirtualView as VeltalixEntry);
        SetSelectionHandles();
        platformView.FocusChange += OnFocusChange;
    }

    void OnFocusChange(object sender, global::Android.Views.View.FocusChangeEventArgs e)
    {
        if (!e.HasFocus)
        {
            CloseEntry();
        }
    }

    /// <summary>
    /// Hides the soft keyboard for this entry's window; nothing happens before the view exists.
    /// </summary>
    void CloseEntry()
    {
        if (_nativeEntry != null)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)Context.GetSystemService(global::Android.Content.Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(_nativeEntry.WindowToken, HideSoftInputFlags.None);
        }
    }

    protected override void DisconnectHandler(AppCompatEditText platformView)
    {
        base.DisconnectHandler(platformView);
    }

    internal void SetCursorColor()
    {
        // Only a VeltalixEntry gets a tinted cursor; other entries keep the default.
        if (VirtualView is VeltalixEntry entry)
        {
            var cursorDrawable = _nativeEntry.TextCursorDrawable;
            cursorDrawable.SetTint(entry.CursorColor.ToAndroid());
        }
    }

    /// <summary>
    /// The same drawable serves the middle, left and right handles. Nothing changes when it cannot
    /// be loaded.
    /// </summary>
    internal void SetSelectionHandles()
    {
        var selectHandleDrawable = Context.Resources.GetDrawable(Resource.Drawable.icon_handle, null);

        if (selectHandleDrawable != null)
        {
            _nativeEntry.TextSelectHandle = selectHandleDrawable;
            _nativeEntry.TextSelectHandleLeft = selectHandleDrawable;
            _nativeEntry.TextSelectHandleRight = selectHandleDrawable;
        }
    }

    internal void SetHighlightColor(VeltalixEntry entry)
    {
        _nativeEntry.SetHighlightColor(entry.HighlightColor.ToAndroid());
    }
}
#endif
