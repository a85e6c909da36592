/*
 * Route station lookup in two stages. Activate is awaited and Deactivate is synchronous.
 * GetRouteServiceStations finds the stations along a route, then GetServiceStationsDetail expands
 * them. Both stages take a cancellation token.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface RouteServiceStationProvider
{
    Task Activate();

    void Deactivate();

    Task<IEnumerable<RouteServiceStation>> GetRouteServiceStations(DirectionsRoute route, IList<ItineraryLocation> itineraryLocations, bool isShowingEv, CancellationToken cancellationToken);

    /// <summary>
    /// This takes the RouteServiceStation list produced by GetRouteServiceStations.
    /// </summary>
    Task<IEnumerable<ServiceStation>> GetServiceStationsDetail(IList<RouteServiceStation> serviceStations, IList<ItineraryLocation> itineraryLocations, bool isShowingEv, CancellationToken cancellationToken);
}
