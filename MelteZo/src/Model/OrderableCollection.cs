using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MelteZo.Model;

/// <summary>
/// Observable collection with an extra OrderChanged event, raised when an item is moved with
/// ChangeOrdinal.
/// </summary>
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
    
    /// <summary>
    /// Moves the item at oldIndex to newIndex by working on Items directly, so no per-step
    /// notifications fire.
    /// </summary>
    public void ChangeOrdinal(int oldIndex, int newIndex)
    {
        var movingItemNewIndex = oldIndex;
        var sourceIndex = newIndex;
        
        var instance = Items[oldIndex];
        
        if (newIndex < oldIndex)
        {
            movingItemNewIndex++;
        }
        else
        {
            sourceIndex++;
        }
        
        Items.Insert(sourceIndex, instance);
        Items.RemoveAt(movingItemNewIndex);
        
        // OrderChanged is raised before the Move notification, so its handlers run before bound
        // views update.
        OrderChanged?.Invoke(this, EventArgs.Empty);

        OnCollectionChanged(new(NotifyCollectionChangedAction.Move, instance, newIndex, oldIndex));
    }
}
