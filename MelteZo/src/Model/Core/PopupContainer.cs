/*
 * Declares an interface that exposes a read-only MAUI AbsoluteLayout named Container.
 */
using Microsoft.Maui.Controls;

namespace MelteZo.Model.Core
{
    public interface PopupContainer
    {
        AbsoluteLayout Container { get; }
    }
}
