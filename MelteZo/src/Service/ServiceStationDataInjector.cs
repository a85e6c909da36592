/*
 * Static helpers that fill display fields on service stations: a localized default name, a
 * distance in kilometres from a reference point chosen by the search trigger, and the loading and
 * error flags for charging prices.
 */
using Microsoft.Maui.Devices.Sensors;
using MelteZo.Extension;
using MelteZo.Model;
using NGettext;

namespace MelteZo.Service
{
    public class ServiceStationDataInjector
    {
        /// <summary>
        /// Only null or empty names are replaced; existing names stay as they are.
        /// </summary>
        public static void InjectNames(IEnumerable<DisplayServiceStation> serviceStations, ICatalog catalog)
        {
        
            foreach (var serviceStation in serviceStations)
            {
                if (string.IsNullOrEmpty(serviceStation.Name))
                {
                    serviceStation.Name = catalog.GetString("Punto di ricarica");
                }
            }
        }
        /// <summary>
        /// Computes each station's distance in kilometres from a reference location chosen by how
        /// the search was triggered.
        /// </summary>
        public static void InjectDistance(UtilizerLocations utilizerLocations,
                                          IEnumerable<DisplayServiceStation> serviceStations,
                                          SearchContext ctx)
        {
            Location locationForDistanceCalculation = null;
            switch (ctx.Trigger)
            {
                // Bootstrap and area searches measure from the map anchor.
                case SearchTrigger.Bootstrap:
                case SearchTrigger.SearchInThisArea:
                    locationForDistanceCalculation = utilizerLocations.MapAnchorLocation;
                    break;
                // A place search measures from the chosen place, or from the map anchor when no
                // place is set.
                case SearchTrigger.PlaceResult:
                    if (ctx.OriginatingPlace != null)
                    {
                        locationForDistanceCalculation = ctx.OriginatingPlace.GetLocation();
                    }
                    else
                    {
                        locationForDistanceCalculation = utilizerLocations.MapAnchorLocation;
                    }

                    break;
                // A station search measures from the originating station.
                case SearchTrigger.ServiceStationResult:
                    locationForDistanceCalculation = ctx.OriginatingServiceStation.GetLocation();
                    break;
                // A filter change falls back in order: originating place, then originating
                // station, then map anchor.
                case SearchTrigger.Filter:
                    if (ctx.OriginatingPlace != null)
                    {
                        locationForDistanceCalculation = ctx.OriginatingPlace.GetLocation();
                    }
                    else if (ctx.OriginatingServiceStation != null)
                    {
                        locationForDistanceCalculation = ctx.OriginatingServiceStation.GetLocation();
                    }
                    else
                    {
                        locationForDistanceCalculation = utilizerLocations.MapAnchorLocation;
                    }

                    break;
                // A single-station result leaves the location null, so the map anchor fallback
                // below applies.
                case SearchTrigger.SingleServiceStationResult:
                    break;
                default:
                    // A trigger value not handled above throws instead of measuring from an
                    // arbitrary point.
                    throw new ArgumentOutOfRangeException();
            }
            // Also covers a GetLocation call that returned null.
            if (locationForDistanceCalculation == null)
            {
                locationForDistanceCalculation = utilizerLocations.MapAnchorLocation;
            }
            // Null stations, or stations without latitude or longitude, keep their previous
            // Distance value.
            foreach (var serviceStation in serviceStations)
            {
                if (serviceStation != null)
                {
                    if (serviceStation.Latitude != null)
                    {
                        if (serviceStation.Longitude != null)
                        {
                            var serviceStationLocation = new Location(serviceStation.Latitude.Value,
                                                                      serviceStation.Longitude.Value);
                            var distance
                                = locationForDistanceCalculation.CalculateDistance(serviceStationLocation,
                                                                                   DistanceUnits.Kilometers);
                            serviceStation.Distance = distance;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Sets the same loading and error flags on every station, e.g. true/false before a fetch
        /// and false/true after a failed one.
        /// </summary>
        public static void InjectLoadingStatus(IEnumerable<DisplayServiceStation> serviceStations, bool isLoading, bool hadError)
        {
            foreach (var serviceStation in serviceStations)
            {
                serviceStation.IsLoadingChargingPrices = isLoading;
                serviceStation.HadErrorInLoadingChargingPrices = hadError;
            }
        }
    }
}
