// Stands in for Sharpnado.CollectionView's UseSharpnadoCollectionView, which the app calls at
// start. Calling it loads this assembly, so the http://sharpnado.com XAML namespace resolves
// before any page is parsed; the list here has no handlers and writes no log, so the flags
// change nothing.
namespace Sharpnado.CollectionView;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseSharpnadoCollectionView(this MauiAppBuilder builder, bool loggerEnable, bool debugLogEnable = false)
    {
        return builder;
    }
}
