/*
 * A bounding box defined by its north-east and south-west corners.
 */
namespace MelteZo.Model.Core;

public interface GeographicBounds
{
    GeographicLocation NorthEast { get; }

    GeographicLocation SouthWest { get; }
}
