/*
 * Describes an itinerary for display: whether it starts at the user's current position, and its
 * places, with each change raising PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MelteZo.Model;

/// <summary>
///     Itinerary to show that aren't computed. Contains whether it starts from the current user position and its places.
/// </summary>
public class DisplayItinerary : INotifyPropertyChanged
{
    private bool _StartsFromCurrentUtilizerPosition;
    private ObservableCollection<DisplayItineraryPlace>? _Places;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool StartsFromCurrentUtilizerPosition
    {
        get => _StartsFromCurrentUtilizerPosition;
        set
        {
            if (_StartsFromCurrentUtilizerPosition == value)
                return;
            _StartsFromCurrentUtilizerPosition = value;
            OnPropertyChanged(nameof(StartsFromCurrentUtilizerPosition));
        }
    }

    public ObservableCollection<DisplayItineraryPlace>? Places
    {
        get => _Places;
        set
        {
            // ObservableCollection uses reference equality, so assigning the same instance is
            // ignored; item adds and removes are reported through its own CollectionChanged, not
            // here.
            if (Object.Equals(_Places, value))
                return;
            _Places = value;
            OnPropertyChanged(nameof(Places));
        }
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
