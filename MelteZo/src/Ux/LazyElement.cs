/*
 * Abstract base holding a loading flag and a dispose command, with woven change notification.
 */
using PropertyChanged;
using System.Windows.Input;

namespace MelteZo.Ux;

[AddINotifyPropertyChangedInterface]
public abstract class LazyElement
{
    public bool IsLoading { get; set; }

    public ICommand DisposeCommand { get; set; }
}
