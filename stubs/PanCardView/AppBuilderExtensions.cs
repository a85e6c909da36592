// Stands in for PanCardView's AppBuilderExtensions: UseCardsView, which the app calls at start.
// The card views here need no handlers, so there is nothing to register.
namespace PanCardView;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseCardsView(this MauiAppBuilder builder)
    {
        return builder;
    }
}
