/*
 * Carries the keyboard's frame rectangle and its animation duration in milliseconds.
 */
using Microsoft.Maui.Graphics;

namespace MelteZo.Service.Core;

public class KeyboardEventArgs : EventArgs
{
    public Rect KeyboardFrame { get; set; }
    public uint keyboardAnimationDurationMs { get; set; }
}
