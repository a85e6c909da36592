/*
 * A tab view that reports taps on its bound VeltalixTabElement to a callback set through
 * Configure, passing the element's Id only for tabs that are neither selected nor disabled.
 */
using MelteZo.Model;

namespace MelteZo.Ux;

public partial class VeltalixTab : StackLayout  
{
    /// <summary>
    /// Null until Configure runs; the null-conditional invoke below tolerates that.
    /// </summary>
    private Action<string?> _actOnTabSelected = default!;
        
    public VeltalixTab()
    {
        InitializeComponent();
    }

    private Action<string?> ActOnTabSelected
    {
        get => _actOnTabSelected;
        set
        {
            // Assigning an equal delegate skips the change notification.
            if (Equals(_actOnTabSelected, value))
            {
                return;
            }

            _actOnTabSelected = value;
            OnPropertyChanged();
        }
    }
        
    public void Configure(Action<string?> actOnTabSelected)
    {
        ActOnTabSelected = actOnTabSelected;
    }

    private void HandleVeltalixTabTapped(object? sender, EventArgs e)
    {
        // Taps before a VeltalixTabElement context is bound do nothing.
        if (BindingContext is not VeltalixTabElement veltalixTabElement)
        {
            return;
        }
        
        // Tapping an already selected or disabled tab raises nothing.
        if (veltalixTabElement is { IsSelected: false, IsDisabled: false })
        {
            ActOnTabSelected?.Invoke(veltalixTabElement.Id);
        }
    }
}
