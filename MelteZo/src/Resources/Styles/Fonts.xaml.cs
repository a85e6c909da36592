/*
 * Defines a .NET MAUI resource dictionary whose entries are declared in its paired XAML markup and
 * filled in when an instance is constructed.
 */
namespace MelteZo.Resources.Styles {
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class Fonts : global::Microsoft.Maui.Controls.ResourceDictionary {
        
        public Fonts() {
            // Loads the entries declared in the XAML into this dictionary; skipping this call
            // leaves the dictionary without them.
            this.InitializeComponent();
        }
    }
}
