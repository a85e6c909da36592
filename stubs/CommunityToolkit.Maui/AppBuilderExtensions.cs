// Stands in for CommunityToolkit.Maui's AppBuilderExtensions: UseMauiCommunityToolkit, which
// the app calls at start. Calling it loads this assembly, so the toolkit XAML namespace resolves
// before any page is parsed; nothing else needs registering.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
    {
        return builder;
    }
}
