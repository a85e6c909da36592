using Android.App;
using Android.OS;
using Android.Views;
using MelteZo.Handlers;
using MelteZo.Ux;
using Maui;
using Maui.GoogleMaps.Android;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace MelteZo.Hosting
{
    public static class ObraRiaHostBuilderExtensions
    {
        /// <summary>
        /// Registers custom handlers for both map controls and initialises the maps library
        /// whenever an Android activity is created. The config may be null and is passed through
        /// unchanged.
        /// </summary>
        public static MauiAppBuilder UseGoogleMaps(this MauiAppBuilder appBuilder, PlatformConfig? config = null)
        {
            appBuilder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddTransient(typeof(NearbyPageMap), h => new NearbyPageMapHandler());
            });

            appBuilder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddTransient(typeof(ItineraryMap), h => new ItineraryMapHandler());
            });

#if ANDROID
            appBuilder.ConfigureLifecycleEvents(events =>
            {
                // Runs on every activity OnCreate, with that activity and its saved-state bundle.
                events.AddAndroid(android => android.OnCreate((activity, bundle) => MauiGoogleMaps.Init(activity, bundle, config)));
            });
#endif
            return appBuilder;
        }
    }
}
