/*
 * Station record read from JSON, mapping the keys "id", "lat", "lon" and "flg_highway". The two
 * distance properties have no JsonProperty attribute, are nullable and stay null until set.
 */
namespace MelteZo.Model.Core;

public class RouteServiceStation
{
    [Newtonsoft.Json.JsonProperty("id")] public required string Id { get; set; }

    [Newtonsoft.Json.JsonProperty("lat")] public double Latitude { get; set; }

    [Newtonsoft.Json.JsonProperty("lon")] public double Longitude { get; set; }

    [Newtonsoft.Json.JsonProperty("flg_highway")]
    public bool IsOnHighway { get; set; }

    public double? ItineraryBoundDistance { get; set; }
    public double? DistanceToPolyline { get; set; }
}
