/*
 * Opens this app's details page in the Android system settings.
 */
using Android.Content;
using MelteZo.Service.Core;

namespace MelteZo.Platforms.Android.Service
{
    public class SystemAppLevelSettingsAndroid: SystemAppLevelSettings
    {
        public void Open()
        {
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            // The package: URI points the settings screen at this app's own package, and NewTask
            // lets it start as a separate task.
            intent.SetData(global::Android.Net.Uri.Parse("package:" + global::Android.App.Application.Context.PackageName));
            MainActivity.Instance.StartActivity(intent);
        }
    }
}
