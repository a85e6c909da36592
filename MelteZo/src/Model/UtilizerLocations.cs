/*
 * Groups the locations used as anchors for the map, the address search and the station search, and
 * flags whether they come from the user's real position.
 */
using Maui.GoogleMaps;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly struct UtilizerLocations
{
    public bool IsActualUserLocation { get; }
    public Location MapAnchorLocation { get; }
    public Location AddressSearchAnchorLocation { get; }
    public Location StationSearchAnchorLocation { get; }
    
    public UtilizerLocations(
        bool isActualUserLocation,
        Location mapAnchorLocation,
        Location addressSearchAnchorLocation,
        Location stationSearchAnchorLocation)
    {
        IsActualUserLocation = isActualUserLocation;
        MapAnchorLocation = mapAnchorLocation;
        AddressSearchAnchorLocation = addressSearchAnchorLocation;
        StationSearchAnchorLocation = stationSearchAnchorLocation;
    }
    
    /// <summary>
    /// Built anew on each read from latitude and longitude only, so MapAnchorLocation must not be
    /// null.
    /// </summary>
    public Position MapCenterPosition => new(MapAnchorLocation.Latitude, MapAnchorLocation.Longitude);
}
