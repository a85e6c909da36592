/*
 * Gives derived view elements a change-notification event plus state, loading and dispose-command
 * properties that data bindings can watch.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;
using System.Windows.Input;

namespace MelteZo.Ux;

/// <summary>
/// Like LazyElement plus CurrentState; Fody weaving makes setters raise PropertyChanged.
/// </summary>
[AddINotifyPropertyChangedInterface]
public abstract class StateSquidElement : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling member's name, so a setter can call this with no
    /// argument; with no subscribers, the null-conditional skips the call.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public string? CurrentState { get; set; }

    public bool IsLoading { get; set; }

    public ICommand DisposeCommand { get; set; }
}
