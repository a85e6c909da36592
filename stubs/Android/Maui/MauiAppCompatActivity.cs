// Stands in for MAUI's Android-only Microsoft.Maui.MauiAppCompatActivity (in MAUI's Android build
// of Microsoft.Maui.dll): the activity that creates the app's window when it is created, gives it a
// handler with the window's context (where the app's views find their animation manager), and
// raises the window's lifecycle: Created and Activated on create (so Application.OnStart runs),
// Resumed on resume (so Application.OnResume runs). The device has animations turned off, as with
// Android's "Remove animations" setting, so MAUI completes each animation at once.
using System;
using Android.OS;
using AndroidX.AppCompat.App;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Handlers;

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

            var windowHandler = new ActivityWindowHandler(this);
            windowHandler.SetMauiContext(new MauiContext(new WindowServices(mauiApplication.Services)));
            window.Handler = windowHandler;

            window.Created();
            window.Activated();
        }

        protected internal override void OnResume()
        {
            base.OnResume();

            window?.Resumed();
        }

        sealed class ActivityWindowHandler(MauiAppCompatActivity activity)
            : ElementHandler<IWindow, MauiAppCompatActivity>(ElementMapper)
        {
            protected override MauiAppCompatActivity CreatePlatformElement() => activity;
        }

        sealed class WindowServices(IServiceProvider services) : IServiceProvider
        {
            readonly IAnimationManager animationManager = new AnimationManager(new AnimationsOffTicker());

            public object? GetService(Type serviceType) =>
                serviceType == typeof(IAnimationManager) ? animationManager : services.GetService(serviceType);
        }

        sealed class AnimationsOffTicker : Ticker
        {
            public override bool SystemEnabled => false;
        }
    }
}
