using Autofac;
using Autofac.Extensions.DependencyInjection;
using CommunityToolkit.Maui;
using MelteZo.Handlers;
using MelteZo.Hosting;
using MelteZo.Platforms.Android.Handlers;
using MelteZo.Platforms.Android.Ioc;
using MelteZo.Ux;
using Maui.GoogleMaps;
using Maui.GoogleMaps.Android;
using MR.Gestures;
using Plugin.Fingerprint;
using Sharpnado.CollectionView;
using PanCardView;

namespace MelteZo;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
            .ConfigureMRGestures()
            .UseMauiCommunityToolkit()
            .UseCardsView()
            .UseSharpnadoCollectionView(loggerEnable: false)
            .ConfigureMauiHandlers(handlers =>
            {
                // Custom handlers map these controls to their platform views; a control without a
                // registration here gets no custom rendering.
                handlers.AddHandler<NearbyPageMap, NearbyPageMapHandler>();
                handlers.AddHandler<ItineraryMap, ItineraryMapHandler>();
#if ANDROID
                handlers.AddHandler<VeltalixEntry, VeltalixEntryHandler>();
#endif
            })
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("Montserrat-Bold.ttf", "MontserratBold");
                fonts.AddFont("Montserrat-Medium.ttf", "MontserratMedium");
                fonts.AddFont("Montserrat-Regular.ttf", "MontserratRegular");
                fonts.AddFont("Montserrat-SemiBold.ttf", "MontserratSemiBold");
                fonts.AddFont("Raleway-Bold.ttf", "RalewayBold");
                fonts.AddFont("Raleway-ExtraBold.ttf", "RalewayExtraBold");
                fonts.AddFont("Raleway-Medium.ttf", "RalewayMedium");
                fonts.AddFont("Raleway-Regular.ttf", "RalewayRegular");
                fonts.AddFont("Raleway-SemiBold.ttf", "RalewaySemiBold");
            })
            .ConfigureContainer(
                new AutofacServiceProviderFactory(),
                autofacBuilder =>
                {
                    // The container is built when the application starts, before MainActivity
                    // exists, so it and the fingerprint plugin ask for the current activity when
                    // they need it instead of keeping one captured at startup.
#if ANDROID
                    Func<Android.App.Activity> currentActivity = () => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
#else
                    Func<Android.App.Activity> currentActivity = () => MainActivity.Instance;
#endif
                    var container = new AndroidContainer(currentActivity);
                    CrossFingerprint.SetCurrentActivityResolver(currentActivity);
                    container.Build(autofacBuilder);
                });

        // Google Maps is set up after the handlers above are registered and before the app is
        // built.
        builder.UseGoogleMaps(new PlatformConfig());

        //Remove border VeltalixEntry
        VeltalixEntry.RemoveBorders();
        return builder.Build();
    }
}
