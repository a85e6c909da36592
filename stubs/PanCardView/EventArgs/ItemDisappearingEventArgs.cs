// Stands in for PanCardView.EventArgs.ItemDisappearingEventArgs: what CardsView.ItemDisappearing carries.
namespace PanCardView.EventArgs;

public class ItemDisappearingEventArgs : System.EventArgs
{
}
