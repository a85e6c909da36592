/*
 * Finds charging points whose status changed since the stations were displayed. It snapshots the
 * status of each displayed point, asks the service-station provider for fresh availability of the
 * stations those points belong to, and returns only fresh entries whose station and point match a
 * snapshot entry with a different status. Any exception yields whatever was collected so far,
 * usually an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Service
{
    public class ChargingPointAvailabilityUpdater
    {
        public ChargingPointAvailabilityUpdater(ServiceStationProvider serviceStationProvider)
        {
            ServiceStationProvider = serviceStationProvider;
        }

        private ServiceStationProvider ServiceStationProvider { get; }

        public async Task<IEnumerable<ChargingPointAvailability>> GetChangedAvailabilities(IEnumerable<DisplayServiceStation> serviceStations)
        {
            var changedAvailabilities = new List<ChargingPointAvailability>();
            // Materialized once because the input is enumerated twice below.
            var displayServiceStations = serviceStations.ToList();
            try
            {
                // Points lacking a station id or point id are left out of the snapshot, so fresh
                // data for them can never match and is never reported; the point Id fills the
                // connector-id slot used by the matching.
                var previousAvailabilities = displayServiceStations
                                                        .Where(x => x.ChargingStations is not null)
                                                        .SelectMany(x => x.ChargingStations)
                                                        .SelectMany(x => x.ChargingPoints)
                                                        .Where(x => x.ServiceStationId is not null && x.Id is not null)
                                                        .Select(x => new ChargingPointAvailability(x.ServiceStationId,
                                                                                                                                   x.Id,
                                                                                                                                   x.Status))
                                                        .ToList();

                // Lazy and one entry per point, so a station with three points appears three
                // times; points without their own id still contribute their station here.
                var serviceStationIdsToQuery = displayServiceStations
                                                                .Where(x => x.ChargingStations is not null)
                                                                .SelectMany(x => x.ChargingStations)
                                                                .SelectMany(x => x.ChargingPoints)
                                                                .Where(x => x.ServiceStationId is not null)
                                                                .Select(x => x.ServiceStationId);

                var getAvailabilitiesResult = await ServiceStationProvider.GetChargingPointsAvailability(serviceStationIdsToQuery);

                // Any other call result, or a null list, leaves the result empty.
                if (getAvailabilitiesResult.Item1 == CallResult.Success)
                {
                    var updatedAvailabilities = getAvailabilitiesResult.Item2;

                    if (updatedAvailabilities is not null)
                    {
                        foreach (var updatedAvailability in updatedAvailabilities)
                        {
                            // The match is by station id and point id, so each updated point is
                            // compared with the same displayed point.
                            var previousAvailability = previousAvailabilities
                                                                .Where(x => x.ServiceStationId == updatedAvailability.ServiceStationId
                                                                            && x.ConnectorId == updatedAvailability.ConnectorId)
                                                                .Cast<ChargingPointAvailability?>()
                                                                .FirstOrDefault();

                            // A fresh entry with no displayed counterpart is skipped rather than
                            // reported as new.
                            if (previousAvailability is not null)
                            {
                                // Example: a point snapshotted with one status and returned with
                                // another is added; a point returned with the same status is not.
                                if (previousAvailability.Value.Status != updatedAvailability.Status)
                                {
                                    changedAvailabilities.Add(updatedAvailability);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Returned even after an exception, so callers cannot tell a failed query from no
            // changes.
            return changedAvailabilities;
        }
    }
}
