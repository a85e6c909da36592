/*
 * Store module state holding the current direction filter configuration and notifying views when
 * it is replaced.
 */
using System.ComponentModel;
using MelteZo.Model;
using VuexSharp;

namespace MelteZo.Store;

public class DirectionState : State, INotifyPropertyChanged
{
    public DirectionFilterConfiguration? DirectionConfiguration
    {
        get;
        set 
        {
            // The default comparer uses DirectionFilterConfiguration's own equality, so whether an
            // equal but distinct instance is skipped depends on that type.
            if (EqualityComparer<DirectionFilterConfiguration?>.Default.Equals(field, value)) return;

            field = value;
            
            OnPropertyChanged(PropertyChangedArgs.DirectionConfiguration);
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
