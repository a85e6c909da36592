// Stands in for MAUI's Android-only Microsoft.Maui.MauiAppCompatActivity (in MAUI's Android build
// of Microsoft.Maui.dll): the activity that creates the app's window when it is created and raises
// the window's lifecycle: Created and Activated on create (so Application.OnStart runs), Resumed on
// resume (so Application.OnResume runs).
using Android.OS;
using AndroidX.AppCompat.App;

namespace Microsoft.Maui
{
    public class MauiAppCompatActivity : AppCompatActivity
    {
        IWindow? window;

        protected internal override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var mauiApplication = MauiApplication.Current;
            window = mauiApplication.Application.CreateWindow(new ActivationState(mauiApplication.MauiContext));
            window.Created();
            window.Activated();
        }

        protected internal override void OnResume()
        {
            base.OnResume();

            window?.Resumed();
        }
    }
}
