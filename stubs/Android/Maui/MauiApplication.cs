// Stands in for MAUI's Android-only Microsoft.Maui.MauiApplication (in MAUI's Android build of
// Microsoft.Maui.dll): the Android application that builds the MauiApp through CreateMauiApp() when
// it is created, keeps its services and context, and resolves the app's IApplication.
using System;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
            Current = this;
            IPlatformApplication.Current = this;
        }

        public static MauiApplication Current { get; private set; } = null!;

        public IServiceProvider Services { get; protected set; } = null!;

        public IApplication Application { get; protected set; } = null!;

        /// <summary>
        /// The context the app's windows are activated with.
        /// </summary>
        internal IMauiContext MauiContext { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            var mauiApp = CreateMauiApp();
            MauiContext = new MauiContext(mauiApp.Services);
            Services = MauiContext.Services;
            Application = Services.GetRequiredService<IApplication>();

            base.OnCreate();
        }
    }
}
