/*
 * Holds the selected and first-in-row state of a brand filter item and derives its margin and
 * colours from that state. Setters skip unchanged values, then notify the derived properties
 * before their own. The colours are read by key from the current application's resource dictionary
 * and cast on each access.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

public class AbstractFuelBrand : AbstractFilterType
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
            // Margin is derived from IsFirst, so it must be re-announced here or bound layouts
            // keep the old spacing.
            RaisePropertyChanged(nameof(Margin));
            RaisePropertyChanged(nameof(IsFirst));
        }
    }
    
    /// <summary>
    /// An example is Thickness(18, 16, 0, 16): left 18, top 16, right 0, bottom 16. Non-first items
    /// use 0 horizontal and 16 vertical.
    /// </summary>
    public Thickness Margin => !IsFirst ? new Thickness(0, 16) : new Thickness(18, 16, 0, 16);
    
    /// <summary>
    /// Each key is fetched and cast again on every access rather than cached. The same key pair is
    /// used for the border whether the item is selected or not.
    /// </summary>
    public Color BorderColor => !IsSelected ? (Color) Application.Current?.Resources["whiteThree"] : (Color) Application.Current?.Resources["darkBlueGrey"];
    public Color BackgroundColor => !IsSelected ? (Color) Application.Current?.Resources["white"] : (Color) Application.Current?.Resources["darkBlueGrey"];
    public Color TextColor => !IsSelected ? (Color) Application.Current?.Resources["brownishGrey"] : (Color) Application.Current?.Resources["white"];
}
