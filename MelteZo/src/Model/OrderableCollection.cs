/*
 * An observable list that moves items by index, raising OrderChanged and then one Move
 * notification per move.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MelteZo.Model;

public class OrderableCollection<T> : ObservableCollection<T>, IOrderable
{
    public event EventHandler OrderChanged;
    
    public OrderableCollection()
    {
    }

    public OrderableCollection(IEnumerable<T> collection)
        : base(collection)
    {
    }
    
    public void ChangeOrdinal(int oldIndex, int newIndex)
    {
        var removeIndex = oldIndex;
        var insertIndex = newIndex;
        
        // Works on Items so no Add or Remove events fire; the offsets land the item at newIndex,
        // e.g. moving 1 to 3 in five items inserts a copy at 4, then removes index 1.
        var instance = Items[oldIndex];
        
        if (newIndex < oldIndex)
        {
            removeIndex++;
        }
        else
        {
            insertIndex++;
        }
        
        Items.Insert(insertIndex, instance);
        Items.RemoveAt(removeIndex);
        
        OrderChanged?.Invoke(this, EventArgs.Empty);

        OnCollectionChanged(new(NotifyCollectionChangedAction.Move, instance, newIndex, oldIndex));
    }
}
