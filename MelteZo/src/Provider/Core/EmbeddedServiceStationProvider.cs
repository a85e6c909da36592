/*
 * Declares a service-station source that builds the initial search filter setup for fuel or EV
 * searches, holds a replaceable list of stations, and looks stations up by ID or by name and area.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelteZo.Model;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Provider.Core
{
    public interface EmbeddedServiceStationProvider
    {
        Task<SearchFilterConfiguration> GetInitialSearchFilterConfiguration(bool isEvSearch);
        IList<DisplayServiceStation> ServiceStations { get; }
        void SetServiceStations(IEnumerable<DisplayServiceStation> displayServiceStations);
        Task<DisplayServiceStation> GetServiceStation(String serviceStationId);
        /// <summary>
        /// Takes the search centre as a latitude and longitude plus a radius, with a separate
        /// Location as the distance anchor.
        /// </summary>
        Task<IList<DisplayServiceStation>> GetServiceStations(String name, double latitude, double longitude, double radius, Location distanceAnchorPoint, bool isInEvContext);
    }
}
