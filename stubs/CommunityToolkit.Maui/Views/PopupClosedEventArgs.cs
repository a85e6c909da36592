// Stands in for CommunityToolkit.Maui's PopupClosedEventArgs: what Popup.Closed carries.
namespace CommunityToolkit.Maui.Views;

public class PopupClosedEventArgs : EventArgs
{
    public PopupClosedEventArgs(object? result)
    {
        Result = result;
    }

    /// <summary>The value passed to Popup.Close.</summary>
    public object? Result { get; }
}
