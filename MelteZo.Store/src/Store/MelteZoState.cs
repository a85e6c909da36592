/*
 * Root store state that exposes the profile, card and direction module states by reading them
 * through the store on every access; each is null while its module is null, and nothing is cached.
 */
using System.ComponentModel;
using VuexSharp;

namespace MelteZo.Store;

public class MelteZoState(MelteZoStore melteZoStore) : RootState, INotifyPropertyChanged
{
    public MelteZoStore MelteZoStore { get; } = melteZoStore;

    public ProfileState? ProfileState => MelteZoStore.ProfileModule?.State;
    
    public CardState? CardState => MelteZoStore.CardModule?.State;
    
    public DirectionState? DirectionState => MelteZoStore.DirectionModule?.State;

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
