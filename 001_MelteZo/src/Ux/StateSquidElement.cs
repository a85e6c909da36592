using PropertyChanged;
using System.Windows.Input;

namespace MelteZo.Ux;

/// <summary>
/// Like LazyElement plus CurrentState; Fody weaving makes setters raise PropertyChanged.
/// </summary>
[AddINotifyPropertyChangedInterface]
public abstract class StateSquidElement
{
    public string? CurrentState { get; set; }

    public bool IsLoading { get; set; }

    public ICommand DisposeCommand { get; set; }
}
