// Stands in for PanCardView.EventArgs.UserInteractedEventArgs: what CardsView.UserInteracted carries.
namespace PanCardView.EventArgs;

public class UserInteractedEventArgs : System.EventArgs
{
}
