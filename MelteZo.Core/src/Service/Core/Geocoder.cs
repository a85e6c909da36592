/*
 * Identifies a geocoder by its string id.
 */
namespace MelteZo.Service.Core;

public interface Geocoder
{
    string Id { get; }
}
