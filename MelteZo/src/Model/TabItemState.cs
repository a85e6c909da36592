/*
 * Holds one app tab's icon variants, disabled flag and disabled text colour; the PropertyChanged
 * attribute makes each property setter raise change notifications for bindings.
 */
using PropertyChanged;
using MelteZo.Model;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class TabItemState
{
    public AppTabs AppTab { get; set; }
    public required string Icon { get; set; }
    public required string SelectedIcon { get; set; }
    public required string DisabledIcon { get; set; }
    public bool IsDisabled { get; set; }
    public required Color DisabledTextColor { get; set; }
}
