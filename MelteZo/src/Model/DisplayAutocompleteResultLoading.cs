/*
 * A GeotaggedEntity that carries only a piece of text. Id and Name both return Text, and the other
 * string members are empty or null.
 */
using MelteZo.Model.Core;

namespace MelteZo.Model;

public class DisplayAutocompleteResultLoading : GeotaggedEntity
{
	public DisplayAutocompleteResultLoading(string text)
	{
		Text = text;
	}

	public string Text { get; set; }
	public string Id => Text;
	public string Name => Text;
	public string Municipality => string.Empty;
	public string Address => string.Empty;
	public string Icon => string.Empty;
	/// <summary>
	/// Coordinates are NaN rather than null, so they have a value but hold no real position.
	/// </summary>
	public double? Latitude => double.NaN;
	public double? Longitude => double.NaN;
	public string CtaIcon => null;
}
