/*
 * Icon state that can be selected, with a read-only glyph, size and color.
 */
using Microsoft.Maui.Graphics;

namespace MelteZo.Service.Core;

public interface IIconChange
{
    bool IsSelected { get; set; }
    string CurrentIcon { get; }
    double FontSize { get; }
    Color TextColor { get; }
}
