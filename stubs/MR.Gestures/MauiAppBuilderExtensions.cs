// Stands in for MR.Gestures' ConfigureMRGestures, which the app calls at start. The layouts here
// need no handlers, so there is nothing to register.
namespace MR.Gestures;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder ConfigureMRGestures(this MauiAppBuilder builder)
    {
        return builder;
    }
}
