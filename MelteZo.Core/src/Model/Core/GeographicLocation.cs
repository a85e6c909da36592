/*
 * A coordinate pair that always has values, unlike GeotaggedEntity's nullable pair.
 */
namespace MelteZo.Model.Core;

public interface GeographicLocation
{
	public double Latitude { get; }

	public double Longitude { get; }
}
