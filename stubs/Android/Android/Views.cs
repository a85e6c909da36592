// Stands in for Android.Views and Android.Views.InputMethods of the Android platform assembly
// (Mono.Android): an activity's window with its decor view, the global-layout notification, and
// the soft keyboard. The keyboard is shown by ShowSoftInput and hidden by
// HideSoftInputFromWindow; either change shrinks or restores the window's visible frame and
// dispatches a global layout, as a real keyboard does.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    [Flags]
    public enum SystemUiFlags
    {
        LightStatusBar = 0x2000,
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    public enum LayoutInDisplayCutoutMode
    {
        Default = 0,
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler? GlobalLayout;

        public void DispatchOnGlobalLayout()
        {
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }
    }

    public class View : Java.Lang.Object
    {
        internal Window? window;

        public View(Context? context)
        {
            Context = context;
        }

        public Context? Context { get; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }

        public int Width => Right - Left;
        public int Height => Bottom - Top;

        /// <summary>
        /// The decor view of the window this view is attached to, or the view itself.
        /// </summary>
        public View RootView => window?.DecorView ?? this;

        /// <summary>
        /// Null while the view is attached to no window.
        /// </summary>
        public IBinder? WindowToken => window?.Token;

        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public Drawable? Background { get; set; }

        public ColorStateList? BackgroundTintList { get; set; }

        public int BackgroundColor { get; private set; }

        public event EventHandler? Click;

        /// <summary>
        /// Runs the click listeners, as a tap on the view does; true when there was one.
        /// </summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click is not null;
        }

        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color.ToArgb();
        }

        /// <summary>
        /// The part of the window not covered by the soft keyboard.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var root = RootView;
            outRect.Set(0, 0, root.Width, root.Height - (window?.SoftInputHeight ?? 0));
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    /// <summary>
    /// An activity's window: a decor view as big as the screen and a token that names it.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new View(context) { window = this };
            var metrics = context.Resources.DisplayMetrics;
            DecorView.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
        }

        internal IBinder Token { get; } = new Binder();

        /// <summary>
        /// Height in pixels of the soft keyboard over this window; 0 while it is hidden.
        /// </summary>
        internal int SoftInputHeight { get; set; }

        public View DecorView { get; }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    [Flags]
    public enum ShowFlags
    {
        None = 0,
        Implicit = 1,
    }

    /// <summary>
    /// The soft keyboard of one activity's window; it covers 280 dp of the screen when shown.
    /// </summary>
    public class InputMethodManager : Java.Lang.Object
    {
        const int KeyboardHeightDp = 280;

        readonly Window window;

        internal InputMethodManager(Window window)
        {
            this.window = window;
        }

        public bool ShowSoftInput(View? view, ShowFlags flags)
        {
            if (window.SoftInputHeight == 0)
            {
                var density = window.DecorView.Context!.Resources.DisplayMetrics.Density;
                window.SoftInputHeight = (int)(KeyboardHeightDp * density);
                window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
            }
            return true;
        }

        /// <summary>
        /// Hides the keyboard when it is shown over the window the token names; false otherwise.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder? windowToken, HideSoftInputFlags flags)
        {
            if (windowToken != window.Token || window.SoftInputHeight == 0)
                return false;

            window.SoftInputHeight = 0;
            window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
            return true;
        }
    }
}
