// Stands in for PanCardView.EventArgs.ItemAppearedEventArgs: the item that became the selected
// card and its index in ItemsSource.
namespace PanCardView.EventArgs;

public class ItemAppearedEventArgs : System.EventArgs
{
    public ItemAppearedEventArgs(int index, object item)
    {
        Index = index;
        Item = item;
    }

    public int Index { get; }

    public object Item { get; }
}
