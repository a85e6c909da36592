/*
 * Defines an analytics event reporting that a station's detail was opened, with the station id and
 * name as its parameters.
 */
using System.Collections.Generic;

namespace MelteZo.Provider.Core
{
    /// <summary>
    /// The detail panel of a service station was opened.
    /// </summary>
    public class ServiceStationDetailRequested : AnalyticsEvent
    {
        /// <summary>
        /// The name argument is stored as ServiceStationName because Name already holds the event
        /// name.
        /// </summary>
        public ServiceStationDetailRequested(string id, string name)
        {
            Id = id;
            ServiceStationName = name;
        }

        public string Id { get; }

        public string ServiceStationName { get; }

        public string Name => nameof(ServiceStationDetailRequested);

        public Dictionary<string, string> ToDictionary() =>
            new() { [nameof(Id)] = Id, [nameof(ServiceStationName)] = ServiceStationName };
    }
}
