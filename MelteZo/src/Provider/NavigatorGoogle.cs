/*
 * Requests directions from the Google Directions web service. It sends the itinerary's first place
 * as the origin, the last as the destination and any places between them as waypoints, then
 * deserializes the JSON reply into the directions DTO. Each coordinate is formatted with the
 * invariant culture so decimals always use a point; a missing latitude or longitude leaves that
 * side of the comma empty. First and Last throw when the itinerary has no places.
 */
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MelteZo.Model;
using Flurl;
using Flurl.Http;
using MelteZo.Dto;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

public class NavigatorGoogle : Navigator
{
    private const string ApiKey = "YOUR_GOOGLE_MAPS_API_KEY";
    private static string GoogleDirectionsApiRoot => Variables.GoogleMapsApiRoot.AppendPathSegment("directions");

    public async Task<Directions> GetDirections(Itinerary itinerary)
    {
        string origin = GetOriginParameter(itinerary);
        string destination = GetDestinationParameter(itinerary);
        string? waypoint = GetWaypointParameter(itinerary);

        Url url = GoogleDirectionsApiRoot.AppendPathSegment("json")
            .SetQueryParam("origin", origin)
            .SetQueryParam("destination", destination)
            .SetQueryParam("key", ApiKey);
        
        // With two or fewer places, the waypoint value is null and the parameter is not sent.
        if (waypoint is not null)
        {
            url = url.SetQueryParam("waypoints", waypoint);
        }
        
        var json = await url.GetStringAsync();
        
        return JsonConvert.DeserializeObject<DtoDirections>(json);
    }

    static string GetLatLngParameter(Place place)
    {
        return $"{place.Latitude?.ToString(CultureInfo.InvariantCulture)},{place.Longitude?.ToString(CultureInfo.InvariantCulture)}";
    }

    static string GetOriginParameter(Itinerary itinerary)
    {
        Place place = itinerary.Places.First();

        return GetLatLngParameter(place);
    }

    static string GetDestinationParameter(Itinerary itinerary)
    {
        Place place = itinerary.Places.Last();

        return GetLatLngParameter(place);
    }

    static string? GetWaypointParameter(Itinerary itinerary)
    {
        string? waypoints = null;

        if (itinerary.Places.Length > 2)
        {
            waypoints = string.Empty;
            var separator = string.Empty;

            // Joins the inner places with "|": places A, B, C, D give "latB,lngB|latC,lngC".
            for (int i = 1; i < itinerary.Places.Length - 1; i++)
            {
                string latLng = GetLatLngParameter(itinerary.Places[i]);

                waypoints += separator + latLng;
                separator = "|";
            }
        }

        return waypoints;
    }
}
