// Stands in for CommunityToolkit.Maui.Views.Popup: a view that PopupExtensions.ShowPopup
// presents on a page; Close removes it again and raises Closed.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    /// <summary>The modal page hosting this popup while it is shown, and the navigation that
    /// presented it; null when it is not shown.</summary>
    internal (ContentPage Page, INavigation Navigation)? Host { get; set; }

    public event EventHandler<PopupClosedEventArgs>? Closed;

    public void Close(object? result = null)
    {
        if (Host is not { } host)
        {
            return;
        }

        Host = null;
        host.Page.Content = null;

        var navigation = host.Navigation;
        if (navigation.ModalStack.Count > 0 && navigation.ModalStack[^1] == host.Page)
        {
            navigation.PopModalAsync(false);
        }

        Closed?.Invoke(this, new PopupClosedEventArgs(result));
    }
}
