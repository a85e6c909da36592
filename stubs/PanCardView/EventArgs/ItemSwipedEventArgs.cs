// Stands in for PanCardView.EventArgs.ItemSwipedEventArgs: what CardsView.ItemSwiped carries.
namespace PanCardView.EventArgs;

public class ItemSwipedEventArgs : System.EventArgs
{
}
