// Stands in for CommunityToolkit.Maui.Views.PopupExtensions.ShowPopup: presents the popup as a
// transparent modal page over the given page.
namespace CommunityToolkit.Maui.Views;

public static class PopupExtensions
{
    public static void ShowPopup(this Page page, Popup popup)
    {
        var host = new ContentPage
        {
            BackgroundColor = Colors.Transparent,
            Content = popup,
        };
        popup.Host = (host, page.Navigation);
        page.Navigation.PushModalAsync(host, false);
    }
}
