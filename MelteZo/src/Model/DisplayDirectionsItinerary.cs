/*
 * Bundles a route for display: the itinerary, its detailed and overview polylines, nearby service
 * stations, a range, and the itinerary location linked to that range. The constructor copies each
 * input sequence into a new ObservableCollection, so later edits to these collections raise change
 * notifications. The maximum station distance and the fuel type have no setters, so they are fixed
 * once the object is built.
 */
using System;
using System.Collections.Generic;
using PropertyChanged;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;

#pragma warning disable

namespace MelteZo.Model
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayDirectionsItinerary
    {
        public DisplayItinerary Itinerary { get; set; }
        
        public System.Collections.ObjectModel.ObservableCollection<ItineraryLocation> DetailedPolyline { get; set; }
        
        public System.Collections.ObjectModel.ObservableCollection<Location> OverviewPolyline { get; set; }
        
        public System.Collections.ObjectModel.ObservableCollection<DisplayServiceStation> ServiceStations { get; set; }
        
        public double? Range { get; set; }

        public int? ServiceStationMaxDistanceKm { get; }
        
        public ItineraryLocation? RangeNearestLocation { get; set; }

        public string FuelTypeId { get; }
        public DisplayDirectionsItinerary (DisplayItinerary itinerary, IList<ItineraryLocation>? detailedPolyline, IList<Location>? overviewPolyline, IEnumerable<DisplayServiceStation> serviceStations, double? range, int? serviceStationMaxDistanceKm, ItineraryLocation? rangeNearestLocation, string? fuelTypeId)
        {
            this.Itinerary = itinerary;
            // A null polyline becomes an empty collection, so DetailedPolyline and
            // OverviewPolyline are never null after construction.
            this.DetailedPolyline = new (detailedPolyline ?? Array.Empty<ItineraryLocation>());
            this.OverviewPolyline = new (overviewPolyline ?? Array.Empty<Location>());
            // Unlike the polylines, serviceStations has no null fallback; the ObservableCollection
            // constructor throws if it is null.
            this.ServiceStations = new (serviceStations);
            this.Range = range;
            this.ServiceStationMaxDistanceKm = serviceStationMaxDistanceKm;
            this.RangeNearestLocation = rangeNearestLocation;
            this.FuelTypeId = fuelTypeId;
        }
    }
    
}
