/*
 * Bindable name and icon pair; the PropertyChanged weaver adds change notification to each setter.
 */
using System.Runtime.CompilerServices;
using PropertyChanged;
namespace MelteZo.ViewModel;

[AddINotifyPropertyChangedInterface]
public class DisplayAdditionalService
{
	public string Name { get; set; }

	public string Icon { get; set; }
}
