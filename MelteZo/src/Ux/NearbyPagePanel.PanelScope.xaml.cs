/*
 * Gives the nested PanelEntry class an explicit public parameterless constructor that does no
 * work.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
    private sealed partial class PanelScope
    {
        internal sealed partial class PanelEntry
        {
            /// <summary>
            /// Empty body, so new PanelEntry() leaves every field at its default.
            /// </summary>
            public PanelEntry()
            {
            }
        }
    }
}
