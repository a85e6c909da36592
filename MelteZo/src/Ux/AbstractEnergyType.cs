/*
 * Holds the selected and first-in-row state of a filter item and derives its colours and margin
 * from that state. Each setter ignores a value equal to the current one. Otherwise it stores the
 * value and raises notifications for the derived properties before its own, so bound views re-read
 * colours or margin whenever the state flips.
 */
using MelteZo.Extension;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

public class AbstractEnergyType : AbstractFilterType
{
    bool _isSelected;
    bool _isFirst;
    
    public override bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value) return;
            _isSelected = value;
            // The colour properties have no backing fields, so these notifications are the only
            // signal that tells bindings to recompute them.
            RaisePropertyChanged(nameof(BorderColor));
            RaisePropertyChanged(nameof(BackgroundColor));
            RaisePropertyChanged(nameof(TextColor));
            RaisePropertyChanged(nameof(IsSelected));
        }
    }
    
    public bool IsFirst
    {
        get => _isFirst;
        set
        {
            if (_isFirst == value) return;
            _isFirst = value;
            RaisePropertyChanged(nameof(Margin));
            RaisePropertyChanged(nameof(IsFirst));
        }
    }
    
    /// <summary>
    /// The first item gets an extra 18 left inset. Every other item gets only 16 top and bottom,
    /// because Thickness(0, 16) means 0 horizontal and 16 vertical.
    /// </summary>
    public Thickness Margin => !IsFirst ? new Thickness(0, 16) : new Thickness(18, 16, 0, 16);
    
    /// <summary>
    /// The resource is looked up again through GetResource on every read, and IsSelected picks
    /// which key is used.
    /// </summary>
    public Color BorderColor => !IsSelected ? "whiteThree".GetResource<Color>() : "darkBlueGrey".GetResource<Color>();
    public Color BackgroundColor => !IsSelected ? "white".GetResource<Color>() : "darkBlueGrey".GetResource<Color>();
    public Color TextColor => !IsSelected ? "brownishGrey".GetResource<Color>() : "white".GetResource<Color>();
}
