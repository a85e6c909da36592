// Stands in for PanCardView.EventArgs.ItemAppearingEventArgs: what CardsView.ItemAppearing carries.
namespace PanCardView.EventArgs;

public class ItemAppearingEventArgs : System.EventArgs
{
}
