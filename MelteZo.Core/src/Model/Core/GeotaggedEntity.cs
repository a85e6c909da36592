/*
 * A named entity with a place on the map, given by municipality, address text and an icon.
 */
namespace MelteZo.Model.Core;

public interface GeotaggedEntity
{
	public string Id { get; }

	public string Name { get; }

	public string Municipality { get; }

	/// <summary>
	/// This is a plain string, not the Address interface.
	/// </summary>
	public string Address { get; }

	public string Icon { get; }

	/// <summary>
	/// Both coordinates are nullable, so callers must check them before plotting the entity.
	/// </summary>
	public double? Latitude { get; }

	public double? Longitude { get; }
}
