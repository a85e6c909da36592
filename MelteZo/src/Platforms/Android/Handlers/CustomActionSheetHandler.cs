using Android.Content;
using Microsoft.Maui.ApplicationModel;

namespace MelteZo.Platforms.Android.Handlers
{
    public class CustomActionSheetHandler : global::Android.App.AlertDialog
    {
        public CustomActionSheetHandler(Context context) : base(context)
        {
        }

        /// <summary>
        /// Completes with the tapped item's text or the cancel text. It completes with null at once
        /// when no activity is current.
        /// </summary>
        public static Task<string> DisplayCustomActionSheet(Microsoft.Maui.Controls.Page page, string title, string cancel, string destruction, params string[] buttons)
        {
            var tcs = new TaskCompletionSource<string>();

#if ANDROID
            var activity = Platform.CurrentActivity;
#else
            var activity = MainActivity.Instance;
#endif
            if (activity == null)
            {
                tcs.SetResult(null);
                return tcs.Task;
            }

            var alertDialogBuilder = new global::Android.App.AlertDialog.Builder(activity);
            alertDialogBuilder.SetTitle(title);
            alertDialogBuilder.SetItems(buttons, (sender, args) =>
            {
                // Which is the index of the tapped item in buttons.
                tcs.SetResult(buttons[args.Which]);
            });
            alertDialogBuilder.SetNegativeButton(cancel, (sender, args) =>
            {
                tcs.SetResult(cancel);
            });

            var dialog = alertDialogBuilder.Create();
            dialog.CancelEvent += (sender, args) => tcs.TrySetResult(cancel);
            // The negative button can only be styled once the dialog is shown.
            dialog.SetOnShowListener(new OnShowListener(dialog));
            dialog.Show();

            return tcs.Task;
        }

        private class OnShowListener : global::Java.Lang.Object, global::Android.Content.IDialogInterfaceOnShowListener
        {
            private readonly global::Android.App.AlertDialog _dialog;

            public OnShowListener(global::Android.App.AlertDialog dialog)
            {
                _dialog = dialog;
            }

            /// <summary>
            /// Colours the cancel button red and upper-cases it using the current culture.
            /// </summary>
            public void OnShow(IDialogInterface dialog)
            {
                var negativeButton = _dialog.GetButton((int)DialogButtonType.Negative);
                if (negativeButton != null)
                {
                    negativeButton.SetTextColor(global::Android.Graphics.Color.Red);
                    negativeButton.Text = negativeButton.Text.ToUpper();
                }
            }
        }
    }
}
