// Stands in for the Maui.GoogleMaps map event arguments (package Maui.GoogleMaps).
using System;

namespace Maui.GoogleMaps;

public sealed class PinClickedEventArgs : EventArgs
{
    internal PinClickedEventArgs(Pin pin)
    {
        Pin = pin;
    }

    public Pin Pin { get; }

    public bool Handled { get; set; }
}

public sealed class SelectedPinChangedEventArgs : EventArgs
{
    internal SelectedPinChangedEventArgs(Pin? selectedPin)
    {
        SelectedPin = selectedPin;
    }

    public Pin? SelectedPin { get; }
}

public sealed class CameraIdledEventArgs : EventArgs
{
    internal CameraIdledEventArgs(CameraPosition position)
    {
        Position = position;
    }

    public CameraPosition Position { get; }
}
