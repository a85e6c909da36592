/*
 * Holds a charging point's station, charging type and connector ids and its numeric status for
 * display.
 */
using System;

using PropertyChanged;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class DisplayChargingPoint
{
	/// <summary>
	/// A field initialised with a new GUID for each instance, separate from the Id property.
	/// </summary>
	public string OwnId = Guid.NewGuid().ToString();

	public string Id { get; set; }
	public string ServiceStationId { get; set; }
	public int Status { get; set; }
	public string ChargingTypeId { get; set; }
	public string ConnectorTypeId { get; set; }

	public DisplayChargingPoint() { }
}
