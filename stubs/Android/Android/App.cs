// Stands in for Android.App of the Android platform assembly (Mono.Android): the application and
// activity classes, the manifest attributes, the UI mode service, alert dialogs and
// Instrumentation, through which a host drives the lifecycle as Android does (application
// OnCreate, then activity OnCreate, later OnResume). A shown alert dialog stays reachable in
// AlertDialog.LastShown, so whoever plays the user can tap one of its items or buttons.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Label { get; set; }
        public string? Icon { get; set; }
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : Android.Content.Context
    {
        public Application()
        {
            Context = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Context = this;
        }

        /// <summary>
        /// The application of this process: the last one created.
        /// </summary>
        public static Android.Content.Context? Context { get; private set; }

        public override Android.Content.Context? ApplicationContext => this;

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Android.Content.Context
    {
        InputMethodManager? inputMethodManager;

        public Activity()
        {
            Window = new Window(this);
        }

        public Window Window { get; }

        /// <summary>
        /// The input method service is this activity's own keyboard, over its window.
        /// </summary>
        public override Java.Lang.Object? GetSystemService(string name)
        {
            if (name == InputMethodService)
                return inputMethodManager ??= new InputMethodManager(Window);
            return base.GetSystemService(name);
        }

        protected internal virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }
    }

    /// <summary>
    /// Calls the lifecycle methods as the system does.
    /// </summary>
    public class Instrumentation : Java.Lang.Object
    {
        public virtual void CallApplicationOnCreate(Application app)
        {
            app.OnCreate();
        }

        public virtual void CallActivityOnCreate(Activity activity, Bundle? icicle)
        {
            activity.OnCreate(icicle);
        }

        public virtual void CallActivityOnResume(Activity activity)
        {
            activity.OnResume();
        }
    }

    public enum UiNightMode
    {
        Auto = 0,
        No = 1,
    }

    public class UiModeManager : Java.Lang.Object
    {
        internal UiModeManager()
        {
        }

        public UiNightMode NightMode { get; private set; }

        public void SetApplicationNightMode(int mode)
        {
            NightMode = (UiNightMode)mode;
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        IDialogInterfaceOnShowListener? onShowListener;

        public Dialog(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        public bool IsShowing { get; private set; }

        /// <summary>
        /// Raised when the user cancels the dialog with the back key or a tap outside it.
        /// </summary>
        public event EventHandler? CancelEvent;

        public void SetOnShowListener(IDialogInterfaceOnShowListener? listener)
        {
            onShowListener = listener;
        }

        public virtual void Show()
        {
            IsShowing = true;
            onShowListener?.OnShow(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
        }
    }

    public class AlertDialog : Dialog
    {
        string[] items = Array.Empty<string>();
        EventHandler<DialogClickEventArgs>? itemsHandler;
        Button? negativeButton;

        protected internal AlertDialog(Android.Content.Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The dialog shown last (stand-in only: the screen a user would look at).
        /// </summary>
        public static AlertDialog? LastShown { get; private set; }

        /// <summary>
        /// The title the dialog was built with (stand-in only).
        /// </summary>
        public string? Title { get; private set; }

        /// <summary>
        /// The texts of the dialog's list, in order (stand-in only).
        /// </summary>
        public IReadOnlyList<string> Items => items;

        /// <summary>
        /// The button of the given DialogButtonType value, or null when the dialog has none.
        /// </summary>
        public Button? GetButton(int whichButton)
        {
            return whichButton == (int)DialogButtonType.Negative ? negativeButton : null;
        }

        public override void Show()
        {
            LastShown = this;
            base.Show();
        }

        /// <summary>
        /// Taps the list item at the index (stand-in only): runs the items callback with it and
        /// dismisses the dialog.
        /// </summary>
        public void ClickItem(int which)
        {
            itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Android.Content.Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string? title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs>? handler)
            {
                dialog.items = items;
                dialog.itemsHandler = handler;
                return this;
            }

            /// <summary>
            /// A tap on the button runs the handler with DialogButtonType.Negative and dismisses
            /// the dialog.
            /// </summary>
            public Builder SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler)
            {
                var button = new Button(dialog.Context) { Text = text ?? string.Empty };
                button.Click += (sender, e) =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs((int)DialogButtonType.Negative));
                    dialog.Dismiss();
                };
                dialog.negativeButton = button;
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }
}
