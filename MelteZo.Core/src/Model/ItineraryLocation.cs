/*
 * Point along an itinerary together with its mileage; each construction draws a new Guid, so two
 * instances at the same spot still have different Ids.
 */
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly struct ItineraryLocation
{
    public Guid Id { get; }
    
    public double ItineraryMileage { get; }
    public Location GeographicLocation { get; }

    public ItineraryLocation(Location geographicLocation, double itineraryMileage)
    {
        // default(ItineraryLocation) skips this constructor and so has an empty Guid.
        Id = Guid.NewGuid();
        GeographicLocation = geographicLocation;
        ItineraryMileage = itineraryMileage;
    }
}
