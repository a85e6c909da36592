/*
 * Property-change arguments that also carry the position of the changed item, so one handler can
 * serve every item of a collection.
 */
using System.ComponentModel;
namespace MelteZo.Collection;

public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
{
	public int CollectionIndex { get; }

    public ItemPropertyChangedEventArgs(int index, string name) : base(name)
	{
		CollectionIndex = index;
	}

	/// <summary>
	/// A null PropertyName becomes an empty string. In the usual INotifyPropertyChanged convention,
	/// both mean that all properties changed, so that meaning is kept.
	/// </summary>
	public ItemPropertyChangedEventArgs(int index, PropertyChangedEventArgs args) : this(index, args.PropertyName == null ? string.Empty : args.PropertyName) { }
}
