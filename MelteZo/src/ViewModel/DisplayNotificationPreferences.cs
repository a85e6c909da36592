/*
 * Five bindable notification flags; the attribute weaves change notification into each setter, so
 * bound views see every toggle.
 */
using PropertyChanged;
namespace MelteZo.ViewModel;

[AddINotifyPropertyChangedInterface]
public class DisplayNotificationPreferences
{
	public bool FuelPreference { get; set; }

	public bool EvPreference { get; set; }

	public bool NorthPreference { get; set; }

	public bool CenterPreference { get; set; }

	public bool SouthPreference { get; set; }
}
