/*
 * Turns a directions route into a list of points annotated with mileage, and gathers the service
 * stations to show along it. Callers get the point list from GetItineraryLocations and pass it,
 * with the route, to GetItineraryDirections. That method samples search positions along the list
 * and queries the station provider around each one. It keeps stations close enough to the route,
 * or to the point reached at the itinerary's range, and merges them with the catalog and app
 * configuration into a display model. Distances are in kilometres; each point's mileage is the
 * running sum of straight-line hops between consecutive points.
 */
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Provider.Core.Extension;
using MelteZo.Xform;
using Microsoft.Maui.Devices.Sensors;
using NGettext;

namespace MelteZo.Provider;

public class ItineraryDirectionsProvider(
    CatalogProvider catalogProvider, 
    Navigator navigator,
    RouteServiceStationProvider routeServiceStationProvider,
    ServiceStationProvider serviceStationProvider,
    AppConfigurationProvider appConfigurationProvider)
{
    CatalogProvider CatalogProvider { get; } = catalogProvider;
    Navigator Navigator { get; } = navigator;

    RouteServiceStationProvider RouteServiceStationProvider { get; } = routeServiceStationProvider;
    
    ServiceStationProvider ServiceStationProvider { get; } = serviceStationProvider;
    
    AppConfigurationProvider  AppConfigurationProvider { get; } = appConfigurationProvider;

    /// <summary>
    /// The overview polyline gives fewer, coarser points; the full route walks every step polyline
    /// of every leg. Both lists start at mileage 0 and ascend, which the binary search by range
    /// relies on.
    /// </summary>
    public IList<ItineraryLocation> GetItineraryLocations(
        DirectionsRoute route, bool useFullRoute,
        CancellationToken cancellationToken)
    {

        if (!useFullRoute)
        {
            return GetOverviewItineraryLocations(route, cancellationToken);
        }

        return GetFullItineraryLocations(route, cancellationToken);
    }
    
    public async Task<DisplayDirectionsItinerary> GetItineraryDirections(Itinerary itinerary, 
        IList<ItineraryLocation> itineraryLocations, 
        DirectionsRoute route, 
        CancellationToken cancellationToken)
    {

        IEnumerable<ServiceStation> serviceStations = new List<ServiceStation>();

        ItineraryLocation? rangeNearestLocation = null;

        // Stays null without a range, and also when the range exceeds the last point's mileage.
        if (itinerary.Range is not null)
            rangeNearestLocation = GetItineraryLocationByRange(itineraryLocations, (double)itinerary.Range);
        
        serviceStations = await GetItineraryServiceStationNoFirebase(itinerary, route, itineraryLocations, cancellationToken);
        
        ICatalog catalog = await CatalogProvider.GetLocalCatalog();
        
        DisplayItinerary displayItinerary = itinerary.ToDisplayItinerary(catalog);
        
        AppConfiguration configuration = await AppConfigurationProvider.GetAppConfiguration();
        
        // Prices older than this many configured days count as obsolete when stations are
        // converted for display.
        TimeSpan obsoletePriceSpan = TimeSpan.FromDays(configuration.ObsoletePricePastDays);
        
        IEnumerable<DisplayServiceStation> displayServiceStations = serviceStations.ToDisplayServiceStations(
            itinerary.IsShowingEv, catalog, obsoletePriceSpan);
        
        return new DisplayDirectionsItinerary(
            displayItinerary,
            itineraryLocations,
            route.OverviewPolyline.Locations,
            displayServiceStations,
            itinerary.Range,
            itinerary.ServiceStationMaxDistanceKm,
            rangeNearestLocation,
            itinerary.FuelTypeId);
    }
    
    /// <summary>
    /// Queries stations around the point reached at the range, with the itinerary's maximum
    /// distance as the radius. The highway-only option is applied by matching Ids against the
    /// provider's route stations. Each kept station is then given its distance along the route.
    /// </summary>
    private async Task<IEnumerable<ServiceStation>> GetServiceStationsByRange(
        DirectionsRoute route, 
        Itinerary itinerary, 
        IList<ItineraryLocation> itineraryLocations, 
        ItineraryLocation rangeNearestLocation,
        CancellationToken cancellationToken)
    {

        int radius = itinerary.ServiceStationMaxDistanceKm;

        bool mustTakeOnlyHighwayStations = itinerary.MustTakeOnlyHighwayStations;

        List<ServiceStation> serviceStations = [];
        
        (CallResult callResult, IList<ServiceStation>? unmeasuredServiceStations) = await ServiceStationProvider.GetServiceStations(
            rangeNearestLocation.GeographicLocation.Latitude,
            rangeNearestLocation.GeographicLocation.Longitude, radius, 1, 1000, itinerary.IsShowingEv);
        
        // Any other call result ends in the plain exception below.
        if (callResult == CallResult.Success)
        {

            List<RouteServiceStation> routeServiceStations = 
                (await RouteServiceStationProvider.GetRouteServiceStations(route, itineraryLocations, itinerary.IsShowingEv, cancellationToken)).ToList();

            // A successful call with no list yields an empty result, even though route stations
            // have already been fetched.
            if (unmeasuredServiceStations == null) return serviceStations;
            
            foreach (ServiceStation serviceStation in unmeasuredServiceStations)
            {
                // Without the highway-only option, every station with a location is kept. With it,
                // a station is kept only if a route station with the same Id is flagged as on the
                // highway.
                bool addServiceStation = !mustTakeOnlyHighwayStations;

                if (mustTakeOnlyHighwayStations)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                
                    RouteServiceStation? measuredServiceStation = routeServiceStations.FirstOrDefault(s => s.Id == serviceStation.Id);
                    if (measuredServiceStation?.IsOnHighway == true)
                    {
                        addServiceStation = true;
                    }
                }
                if (addServiceStation && serviceStation.Location != null)
                {
                    (ItineraryLocation nearestLocation, 
                        double distanceServicePolyline) = serviceStation.Location.GetDistanceToPolyline(itineraryLocations);
                    
                    // Distance along the route equals the mileage of the nearest polyline point
                    // plus the hop off the route. For example, a point at 120 km plus 1.5 km off
                    // the route gives 121.5.
                    double distanceServiceStation = nearestLocation.ItineraryMileage + distanceServicePolyline;
                    
                    ServiceStation serviceStationWithDistance  = serviceStation.WithDistance(distanceServiceStation);
                    serviceStations.Add(serviceStationWithDistance);
                }
            }
        }
        else
        {
            throw new Exception();
        }

        return serviceStations;
    }

    /// <summary>
    /// Picks search positions and queries stations within 50 km of each, failing on any
    /// unsuccessful call. With a range, only the single point at the range is searched, and
    /// stations are kept by straight-line distance from it. Without one, positions are sampled
    /// along the route and stations are kept by their distance to the polyline. Each kept station
    /// carries its distance along the route.
    /// </summary>
    private async Task<IEnumerable<ServiceStation>> GetItineraryServiceStationNoFirebase(
        Itinerary itinerary,
        DirectionsRoute route,
        IList<ItineraryLocation> itineraryLocations,
        CancellationToken cancellationToken)
    {

        // Starting at double.MinValue makes the first point always pass the 50 km test.
        double lastItineraryLocationMileage = double.MinValue;

        List<Location> positions = new();

        // A range beyond the route's end leaves positions empty, so no station is returned.
        if (itinerary.Range is not null)
        {
            
            ItineraryLocation? rangeLocation = GetItineraryLocationByRange(itineraryLocations, (double)itinerary.Range);
            
            if(rangeLocation is not null)
                positions.Add(new Location(rangeLocation.Value.GeographicLocation.Latitude, rangeLocation.Value.GeographicLocation.Longitude));
        }
        else
        {
            
            foreach (ItineraryLocation location in itineraryLocations)
            {
            
                // Keeps a point only after more than 50 km past the last kept one. For mileages 0,
                // 30, 60, 90, 120, the kept points are 0, 60 and 120.
                if(location.ItineraryMileage - lastItineraryLocationMileage > 50)
                {
                    positions.Add(new Location(location.GeographicLocation.Latitude, location.GeographicLocation.Longitude));
                    lastItineraryLocationMileage = location.ItineraryMileage;
                }
            }   
        }
        List<ServiceStation> nearServiceStations = new();
        
        foreach (Location position in positions)
        {
            (CallResult callResult, IList<ServiceStation>? serviceStations) = 
                await ServiceStationProvider.GetServiceStations(position.Latitude, position.Longitude, 50,
                    1, 1000, itinerary.IsShowingEv);
            
            // Any failed or empty-handed query aborts the whole search rather than skipping that
            // position.
            if(callResult != CallResult.Success || serviceStations is null) 
                throw new Exception("ERRORE NELLO STATION FINDER");

            foreach (ServiceStation serviceStation in serviceStations)
            {
                // Neighbouring search circles overlap, so a station already kept is skipped.
                if (nearServiceStations.Any(s => s.Id == serviceStation.Id))
                    continue;

                // Null when the station has no location; such stations are never kept.
                RouteServiceStation? measuredServiceStation = GetMeasuredServiceStation(serviceStation, itineraryLocations);
                if (itinerary.Range is not null)
                {
                    ItineraryLocation? rangeLocation = GetItineraryLocationByRange(itineraryLocations, (double)itinerary.Range);
                    
                    if (rangeLocation !=null && measuredServiceStation is not null)
                    {
                        if (rangeLocation.Value.GeographicLocation.CalculateDistance(measuredServiceStation.Latitude,
                                measuredServiceStation.Longitude, DistanceUnits.Kilometers) < itinerary.ServiceStationMaxDistanceKm)
                        {
                            // The straight-line test is measured from the range point, but the
                            // stored distance is still the distance along the route.
                            nearServiceStations.Add(serviceStation.WithDistance(measuredServiceStation.ItineraryBoundDistance!.Value));
                        }
                    }

                }
                else if (measuredServiceStation is not null)
                {
                    if (measuredServiceStation.DistanceToPolyline < itinerary.ServiceStationMaxDistanceKm)
                    {
                        nearServiceStations.Add(serviceStation.WithDistance(measuredServiceStation.ItineraryBoundDistance!.Value));
                    }
                }
            }
        }

        return nearServiceStations;
    }
    
    /// <summary>
    /// Alternative station search built on the route station provider. It optionally keeps highway
    /// stations only, clips them to the route bounds widened by the maximum distance, keeps those
    /// whose distance to the polyline is under that maximum, and then asks the provider for their
    /// details.
    /// </summary>
    private async Task<IEnumerable<ServiceStation>> GetItineraryServiceStations(
        Itinerary itinerary,
        DirectionsRoute route,
        IList<ItineraryLocation> itineraryLocations,
        CancellationToken cancellationToken)
    {
        int serviceStationMaxDistanceKm = itinerary.ServiceStationMaxDistanceKm;

        bool mustTakeOnlyHighwayStations = itinerary.MustTakeOnlyHighwayStations;
        
        IEnumerable<RouteServiceStation> serviceStations =
            await RouteServiceStationProvider.GetRouteServiceStations(
                route, itineraryLocations, itinerary.IsShowingEv,
                cancellationToken);

        if (mustTakeOnlyHighwayStations)
        {
            serviceStations = serviceStations.Where(s => s.IsOnHighway);
        }
        
        // Clipping to the bounds first limits how many stations need the polyline distance
        // computation below.
        serviceStations = serviceStations.ClipToBounds(route.Bounds, 
            itinerary.ServiceStationMaxDistanceKm, cancellationToken);

        List<RouteServiceStation> nearestServiceStations = [];
        
        foreach (RouteServiceStation serviceStation in serviceStations)
        {
            cancellationToken.ThrowIfCancellationRequested();
        
            RouteServiceStation measuredServiceStation = GetMeasuredServiceStation(serviceStation, itineraryLocations);
            if (measuredServiceStation.DistanceToPolyline < serviceStationMaxDistanceKm)
            {
                nearestServiceStations.Add(measuredServiceStation);
            }
        }
        
        return await RouteServiceStationProvider.GetServiceStationsDetail(nearestServiceStations, itineraryLocations, itinerary.IsShowingEv, cancellationToken);

    }

    /// <summary>
    /// Dato un range trova il più vicino itineraryLocation data la mileage.
    /// Usa la ricerca binaria e gestisce un edge case.
    /// </summary>
    /// <param name="itineraryLocations"></param>
    /// <param name="range"></param>
    /// <returns>null se le itineraryLocations sono vuote o la range supera l'ultima mileage.</returns>
    static ItineraryLocation? GetItineraryLocationByRange(IList<ItineraryLocation> itineraryLocations, double range)
    {

        ItineraryLocation? itineraryLocationByRange = null;

        // Searches the points by mileage, so the list must be sorted ascending, as both builder
        // methods guarantee.
        int index = itineraryLocations.BinarySearch(range, l => l.ItineraryMileage);
        
        // A miss is complemented into the insertion index, which selects the first point whose
        // mileage is past the range. For mileages 0, 10 and 25 with a range of 12, the index is 2,
        // giving the 25 km point.
        if (index < 0) {
            index = ~index;
        }

        // A range past the last mileage produces an index equal to Count, so the result stays
        // null.
        if (index < itineraryLocations.Count)
        {
            itineraryLocationByRange = itineraryLocations[index];
        }

        return itineraryLocationByRange;
    }
    
    /// <summary>
    /// Mutates the given station in place and returns the same instance, filling its distance along
    /// the route and its distance to the polyline.
    /// </summary>
    private static RouteServiceStation GetMeasuredServiceStation(RouteServiceStation serviceStation,
        IList<ItineraryLocation> itineraryLocations)
    {
        (ItineraryLocation itineraryLocation, double distanceToPolyline) =
            new Location(serviceStation.Latitude, serviceStation.Longitude).GetDistanceToPolyline(
                itineraryLocations);

        serviceStation.ItineraryBoundDistance =
            itineraryLocation.ItineraryMileage + distanceToPolyline;

        serviceStation.DistanceToPolyline = distanceToPolyline;

        return serviceStation;
    }
    
    /// <summary>
    /// Builds a new route station from a plain station, always marked as not on the highway, or
    /// returns null when the station has no location.
    /// </summary>
    private static RouteServiceStation? GetMeasuredServiceStation(ServiceStation serviceStation,
        IList<ItineraryLocation> itineraryLocations)
    {
        
        if(serviceStation.Location == null)
            return null;

        (ItineraryLocation itineraryLocation, double distanceToPolyline) =
            serviceStation.Location.GetDistanceToPolyline(
                itineraryLocations);

        return new RouteServiceStation
        {
            Id = serviceStation.Id,
            IsOnHighway = false,
            Latitude = serviceStation.Location.Latitude,
            Longitude = serviceStation.Location.Longitude,
            ItineraryBoundDistance = itineraryLocation.ItineraryMileage + distanceToPolyline,
            DistanceToPolyline = distanceToPolyline
        };
    }

    /// <summary>
    /// Accumulates kilometres between consecutive overview points. For points 2 km and then 3 km
    /// apart, the mileages are 0, 2 and 5.
    /// </summary>
    private static IList<ItineraryLocation> GetOverviewItineraryLocations(DirectionsRoute route, CancellationToken cancellationToken)
    {
        
        List<ItineraryLocation> itineraryLocations = new();
        double mileage = 0;
        ItineraryLocation? previousItineraryLocation = null;
        
        foreach (Location location in route.OverviewPolyline.Locations)
        {
            cancellationToken.ThrowIfCancellationRequested();

            ItineraryLocation itineraryLocation;
            
            if (previousItineraryLocation.HasValue)
            {
                double distance =
                    previousItineraryLocation.Value.GeographicLocation.CalculateDistance(
                        location, DistanceUnits.Kilometers);
                mileage += distance;
                itineraryLocation = new ItineraryLocation(location, mileage);
                
            }
            else
            {
                itineraryLocation = new ItineraryLocation(location, 0);
            }
            
            previousItineraryLocation = itineraryLocation;
            itineraryLocations.Add(itineraryLocation);
        }

        return itineraryLocations;
    }

    private static IList<ItineraryLocation> GetFullItineraryLocations(DirectionsRoute route, CancellationToken cancellationToken)
    {

        List<ItineraryLocation> itineraryLocations = new();
        double mileage = 0;
        ItineraryLocation? previousItineraryLocation = null;

        foreach (DirectionsLeg leg in route.Legs)
        {
            foreach (DirectionsStep step in leg.Steps!)
            {
                // Steps without locations are skipped; mileage keeps accumulating across steps and
                // legs because the previous point is carried over.
                if (step.Polyline.Locations is null)
                    continue;
                
                foreach (Location location in step.Polyline.Locations)
                {

                    cancellationToken.ThrowIfCancellationRequested();
                    
                    ItineraryLocation itineraryLocation;
                    
                    // The hop from one step's last point to the next step's first point is counted
                    // as well, so repeated boundary points add zero.
                    if (previousItineraryLocation.HasValue)
                    {
                        double distance =
                            previousItineraryLocation.Value.GeographicLocation.CalculateDistance(
                                location, DistanceUnits.Kilometers);
                        mileage += distance;
                        itineraryLocation = new ItineraryLocation(location, mileage);
                        
                    }
                    else
                    {
                        itineraryLocation = new ItineraryLocation(location, 0);
                    }
                    
                    previousItineraryLocation = itineraryLocation;
                    itineraryLocations.Add(itineraryLocation);
                }
            }
        }

        return itineraryLocations;
    }
}
