/*
 * An agreement as shown to the user, with its order, text, a mandatory flag and an on/off state.
 */
using MelteZo.Model.Core;

using PropertyChanged;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class DisplayAgreement : AbstractAgreement
{
	public int Id { get; set; }
	public int OrderId { get; set; }
	public string Text { get; set; }
	public bool IsManadatory { get; set; }
	/// <summary>
	/// Nullable, so it can hold an unset state as well as on and off.
	/// </summary>
	public bool? IsOn { get; set; }

	public DisplayAgreement() { }
}
