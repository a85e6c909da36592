/*
 * An encoded polyline string whose Locations are decoded on first use and then cached.
 */
using MelteZo.Extension;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public class DtoPolyline : Model.Core.DirectionsPolyline
    {
        private IList<Location> polylineStorage = null;

        [JsonConstructor]
        public DtoPolyline()
        {
        }

        public required string points { get; set; }

        /// <summary>
        /// The first read decodes points and stores the list. Later reads return that same list, so
        /// changing points afterwards does not refresh it.
        /// </summary>
        public IList<Location> Locations => polylineStorage ?? (polylineStorage = points.DecodePolyline().ToList());
    }
}
