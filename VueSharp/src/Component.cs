/*
 * Declares that a component exposes a MAUI VisualElement as its own layout.
 */
using Microsoft.Maui.Controls;

namespace VueSharp;

public interface Component
{
    public VisualElement OwnLayout { get; }
}
