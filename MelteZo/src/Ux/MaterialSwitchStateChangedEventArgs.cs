/*
 * Event data pairing a switch's previous and new on-state, both nullable and fixed once
 * constructed; the parameterless constructor leaves both null.
 */
namespace MelteZo.Ux;

public class MaterialSwitchStateChangedEventArgs : EventArgs
{
    public MaterialSwitchStateChangedEventArgs()
    {
    }

    public MaterialSwitchStateChangedEventArgs( bool? wasOn, bool? isOn )
    {
        WasOn = wasOn;
        IsOn = isOn;
    }    

    public bool? WasOn { get; private set; }

    public bool? IsOn { get; private set; }
}
