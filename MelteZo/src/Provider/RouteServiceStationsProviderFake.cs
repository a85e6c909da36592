/*
 * Implements the route station provider without any behaviour. Activate and Deactivate return at
 * once, and both queries return empty arrays whatever route, locations, EV flag or cancellation
 * token they receive, so any caller using it finds no stations.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

public class RouteServiceStationsProviderFake : RouteServiceStationProvider
{
    public async Task Activate()
    {
        return;
    }
    
    public void Deactivate()
    {
        return;
    }

    public async Task<IEnumerable<RouteServiceStation>> GetRouteServiceStations(
        DirectionsRoute route,
        IList<ItineraryLocation> itineraryLocations,
        bool isShowingEv,
        CancellationToken cancellationToken)
    {

        return Array.Empty<RouteServiceStation>();
    }

    public async Task<IEnumerable<ServiceStation>> GetServiceStationsDetail(
        IList<RouteServiceStation> serviceStations, IList<ItineraryLocation> itineraryLocations, bool isShowingEv, CancellationToken cancellationToken)
    {
        return Array.Empty<ServiceStation>();
    }
}
