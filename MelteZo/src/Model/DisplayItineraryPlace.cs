using System.Windows.Input;

namespace MelteZo.Model;

/// <summary>
///     A Place in a itinerary.
///     See also <see cref="FavoriteTransactionType.Itinerary" /> to known how a place is registered to
///     build itinerary.
/// </summary>
/// <remarks> Values in this model are localized</remarks>
public class DisplayItineraryPlace : DisplayPlace
{
    /// <summary>
    /// IndexInItinerary, TopDottedIsVisible and BottomDottedIsVisible are set separately, and
    /// changing the index updates neither flag, so the caller must reset both after reordering. For
    /// three stages, index 0 hides the top line, index 2 hides the bottom one, and index 1 shows
    /// both.
    /// </summary>
    private int _IndexInItinerary;
    private string? _ItineraryDenomination;
    private string _ItineraryIcon;
    /// <summary>
    /// Not tied to DisplayItinerary.StartsFromCurrentUtilizerPosition; each is set on its own.
    /// </summary>
    private bool _IsCurrentUtilizerPosition;
    /// <summary>
    /// Commands are compared by Equals, so assigning the same instance again raises nothing. Null
    /// leaves the action unbound.
    /// </summary>
    private ICommand? _RemoveStageCommand;
    /// <summary>
    /// IsSwitchable does not depend on SwitchStageCommand being set, so a view can show a switch
    /// with no command behind it.
    /// </summary>
    private bool _IsSwitchable;
    private ICommand? _SwitchStageCommand;
    private ICommand? _StageClickedCommand;
    private bool _TopDottedIsVisible;
    private bool _BottomDottedIsVisible;
    /// <summary>
    /// Starts false, and nothing here sets it from the place data, so an empty stage must be
    /// flagged explicitly.
    /// </summary>
    private bool _IsEmpty = false;

    /// <summary>
    ///     The order of a stage in itinerary. Starts from zero
    /// </summary>
    public int IndexInItinerary
    {
        get => _IndexInItinerary;
        set
        {
            if (_IndexInItinerary == value)
                return;
            _IndexInItinerary = value;
            OnPropertyChanged(nameof(IndexInItinerary));
        }
    }

    /// <summary>
    ///     A name displayed for the place as itinerary stage
    /// </summary>
    public string? ItineraryDenomination
    {
        get => _ItineraryDenomination;
        set
        {
            if (String.Equals(_ItineraryDenomination, value, StringComparison.Ordinal))
                return;
            _ItineraryDenomination = value;
            OnPropertyChanged(nameof(ItineraryDenomination));
        }
    }

    public string ItineraryIcon
    {
        get => _ItineraryIcon;
        set
        {
            if (String.Equals(_ItineraryIcon, value, StringComparison.Ordinal))
                return;
            _ItineraryIcon = value;
            OnPropertyChanged(nameof(ItineraryIcon));
        }
    }

    public bool IsCurrentUtilizerPosition
    {
        get => _IsCurrentUtilizerPosition;
        set
        {
            if (_IsCurrentUtilizerPosition == value)
                return;
            _IsCurrentUtilizerPosition = value;
            OnPropertyChanged(nameof(IsCurrentUtilizerPosition));
        }
    }

    public ICommand? RemoveStageCommand
    {
        get => _RemoveStageCommand;
        set
        {
            if (Object.Equals(_RemoveStageCommand, value))
                return;
            _RemoveStageCommand = value;
            OnPropertyChanged(nameof(RemoveStageCommand));
        }
    }

    public bool IsSwitchable
    {
        get => _IsSwitchable;
        set
        {
            if (_IsSwitchable == value)
                return;
            _IsSwitchable = value;
            OnPropertyChanged(nameof(IsSwitchable));
        }
    }

    public ICommand? SwitchStageCommand
    {
        get => _SwitchStageCommand;
        set
        {
            if (Object.Equals(_SwitchStageCommand, value))
                return;
            _SwitchStageCommand = value;
            OnPropertyChanged(nameof(SwitchStageCommand));
        }
    }

    public ICommand? StageClickedCommand
    {
        get => _StageClickedCommand;
        set
        {
            if (Object.Equals(_StageClickedCommand, value))
                return;
            _StageClickedCommand = value;
            OnPropertyChanged(nameof(StageClickedCommand));
        }
    }

    /// <summary>
    ///     True if this stage should display the top dotted conatin. Should be false for first stage
    /// </summary>
    public bool TopDottedIsVisible
    {
        get => _TopDottedIsVisible;
        set
        {
            if (_TopDottedIsVisible == value)
                return;
            _TopDottedIsVisible = value;
            OnPropertyChanged(nameof(TopDottedIsVisible));
        }
    }

    /// <summary>
    ///     True if this stage should display the bottom dotted conatin. Should be false for last stage
    /// </summary>
    public bool BottomDottedIsVisible
    {
        get => _BottomDottedIsVisible;
        set
        {
            if (_BottomDottedIsVisible == value)
                return;
            _BottomDottedIsVisible = value;
            OnPropertyChanged(nameof(BottomDottedIsVisible));
        }
    }

    /// <summary>
    ///     True if the stage has no valid place.
    /// </summary>
    public bool IsEmpty
    {
        get => _IsEmpty;
        set
        {
            if (_IsEmpty == value)
                return;
            _IsEmpty = value;
            OnPropertyChanged(nameof(IsEmpty));
        }
    }
}
