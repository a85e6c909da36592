/*
 * Code-behind for a StackLayout whose constructor only loads its XAML-declared content.
 */
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class PendingAuthorizationTemplate : StackLayout {
    public PendingAuthorizationTemplate() {
        this.InitializeComponent();
    }
}
