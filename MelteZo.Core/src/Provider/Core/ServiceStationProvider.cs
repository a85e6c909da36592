/*
 * An injectable station search. The results are paged by page and size, and each comes with a
 * CallResult and a list that may be null.
 */
using MelteZo.Core;
using MelteZo.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface ServiceStationProvider : Injectable
{
    /// <summary>
    /// The extra name parameter is what sets this overload apart from the next one.
    /// </summary>
    Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(double latitude, double longitude, double distance, int page, int size, string name, bool isEv);

    Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(double latitude, double longitude, double distance, int page, int size, bool isEv);

    /// <summary>
    /// This filters by brand ids and fuel type instead of an EV flag. Its tuple elements have
    /// names.
    /// </summary>
    Task<(CallResult CallResult, IList<ServiceStation>? ServiceStations)> GetServiceStations(double latitude, double longitude, double distance, int page, int size, IEnumerable<String> fuelBrandIds, String fuelTypeId);

    /// <summary>
    /// This returns charging point availability for the given ids.
    /// </summary>
    Task<(CallResult, IEnumerable<ChargingPointAvailability>?)> GetChargingPointsAvailability(IEnumerable<String> ids);

    /// <summary>
    /// This looks stations up by id, with no position or paging.
    /// </summary>
    Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(IEnumerable<string> ids, bool isShowingEv);

    /// <summary>
    /// This has no EV flag, unlike the other position searches.
    /// </summary>
    Task<(CallResult CallResult, IList<ServiceStation>? ServiceStations)> GetChargingStations(double latitude, double longitude, double distance, int page, int size);
}
