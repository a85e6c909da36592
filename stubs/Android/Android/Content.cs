// Stands in for Android.Content of the Android platform assembly (Mono.Android): contexts with
// their system services and resources, intents, and the dialog callbacks. Nothing is started for
// real: StartActivity records each intent in Context.StartedIntents.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string UiModeService = "uimode";

        static readonly List<Intent> startedIntents = new List<Intent>();
        static readonly Resources resources = new Resources();
        static readonly UiModeManager uiModeManager = new UiModeManager();

        protected Context()
        {
        }

        protected Context(IntPtr handle, Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Every intent any context was asked to start, oldest first (stand-in only: the system
        /// that would start them is not there).
        /// </summary>
        public static IReadOnlyList<Intent> StartedIntents => startedIntents;

        /// <summary>
        /// The running application, set when it is created.
        /// </summary>
        public virtual Context? ApplicationContext => Application.Context;

        public virtual Resources Resources => resources;

        /// <summary>
        /// The application's package name: here the name of the assembly that holds the
        /// application class.
        /// </summary>
        public virtual string? PackageName => ApplicationContext?.GetType().Assembly.GetName().Name;

        /// <summary>
        /// Only the services the app asks for exist; any other name gives null, as an unknown
        /// service does on Android.
        /// </summary>
        public virtual Java.Lang.Object? GetSystemService(string name)
        {
            return name == UiModeService ? uiModeManager : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            startedIntents.Add(intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Net.Uri? Data { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetData(Net.Uri? data)
        {
            Data = data;
            return this;
        }
    }

    public enum DialogButtonType
    {
        Negative = -2,
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public interface IDialogInterfaceOnShowListener
    {
        void OnShow(IDialogInterface dialog);
    }

    /// <summary>
    /// Which is the index of the tapped list item, or a DialogButtonType value for a button.
    /// </summary>
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTop = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The stand-in holds no resource table: a lookup finds nothing and gives 0. The display is a
    /// 1080 x 2340 pixel phone screen at density 3 (360 x 780 dp).
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        public int GetIdentifier(string name, string? defType, string? defPackage) => 0;

        public int GetDimensionPixelSize(int id) => 0;
    }

    public class ColorStateList : Java.Lang.Object
    {
        ColorStateList(Graphics.Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList(color);
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; } = 3f;
        public int WidthPixels { get; } = 1080;
        public int HeightPixels { get; } = 2340;
    }
}
