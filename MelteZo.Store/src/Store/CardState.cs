/*
 * Store module state for the card list and the favorite card's balance, notifying bound views when
 * either reference is replaced.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using MelteZo.Model;
using VuexSharp;

namespace MelteZo.Store;

public class CardState : State, INotifyPropertyChanged
{
    public ObservableCollection<DisplayFuelCard>? Cards
    {
        get;
        set
        {
            // Static object.Equals on the references: assigning a new collection raises, while
            // adding or removing cards in the existing one is reported only by its own
            // CollectionChanged.
            if (Equals(field, value)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.Cards);
        }
    }
    
    public DisplayFuelCardBalance? FavoriteCardBalance
    {
        get;
        set
        {
            if (Equals(field, value)) return;

            field = value;

            OnPropertyChanged(PropertyChangedArgs.FavoriteCardBalance);
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
