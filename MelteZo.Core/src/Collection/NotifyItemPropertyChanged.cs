/*
 * A contract for collections that forward their items' property changes through a single event.
 */
using System;
namespace MelteZo.Collection;

public interface NotifyItemPropertyChanged
{
    /// <summary>
    /// Handlers read CollectionIndex to find the item that raised the change.
    /// </summary>
    public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;
}
