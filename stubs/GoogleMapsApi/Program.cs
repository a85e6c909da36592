// Stands in for Google's Maps web APIs that the app calls: Directions, Places Autocomplete and
// Place Details (JSON), under /maps/api on 127.0.0.1. Routes join the given points along great
// circles; places come from places.json beside it. A point lies on the landmass of the place
// nearest to it, and no road joins two landmasses, so a route across them has ZERO_RESULTS. The
// key is accepted and not checked.
//
//   dotnet run --project stubs/GoogleMapsApi -- --port 5090
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using GoogleMapsApi;

var portIndex = Array.IndexOf(args, "--port");
var port = portIndex >= 0 && portIndex + 1 < args.Length ? int.Parse(args[portIndex + 1], CultureInfo.InvariantCulture) : 5090;
var root = $"http://127.0.0.1:{port}";

var places = JsonSerializer.Deserialize<List<KnownPlace>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "places.json")),
    new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip })!;

const double speedKmH = 80;
const double polylineStepM = 1000;
const double addressRadiusM = 3000;

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls(root);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

app.MapGet("/maps/api/directions/json", (string? origin, string? destination, string? waypoints) =>
{
    var texts = new List<string?> { origin };
    // A via: waypoint becomes a full stop with its own leg and addresses here, whereas Google
    // passes through it without splitting the route into legs and lists it under via_waypoint.
    texts.AddRange((waypoints ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries)
        .Where(w => !w.StartsWith("optimize:", StringComparison.Ordinal))
        .Select(w => w.StartsWith("via:", StringComparison.Ordinal) ? w[4..] : w));
    texts.Add(destination);
    var points = texts.Select(Point.Parse).ToList();

    // A point that Point.Parse rejects gives ZERO_RESULTS here, whereas Google answers NOT_FOUND
    // when a waypoint cannot be geocoded.
    if (points.Any(p => p is null) || points.Select(p => NearestAnywhere(p!.Value).landmass).Distinct().Count() > 1)
        return Results.Json(new JsonObject
        {
            ["geocoded_waypoints"] = new JsonArray(), ["routes"] = new JsonArray(), ["status"] = "ZERO_RESULTS"
        });

    var stops = points.Select(p => p!.Value).ToList();
    var legs = new JsonArray();
    var routePoints = new List<Point> { stops[0] };
    for (var i = 0; i + 1 < stops.Count; i++)
    {
        var legPoints = Geo.Interpolate(stops[i], stops[i + 1], polylineStepM);
        routePoints.AddRange(legPoints.Skip(1));
        var meters = (int)Math.Round(Geo.DistanceM(stops[i], stops[i + 1]));
        // Every leg is timed over its great-circle length at a fixed 80 km/h (22.22 m/s), e.g.
        // 40000 m gives 1800 s, whereas Google uses road distances and speeds.
        var seconds = (int)Math.Round(meters / (speedKmH / 3.6));
        var endAddress = Address(stops[i + 1]);

        legs.Add(new JsonObject
        {
            ["distance"] = Distance(meters),
            ["duration"] = Duration(seconds),
            ["end_address"] = endAddress,
            ["end_location"] = Location(stops[i + 1]),
            ["start_address"] = Address(stops[i]),
            ["start_location"] = Location(stops[i]),
            ["steps"] = new JsonArray(new JsonObject
            {
                ["distance"] = Distance(meters),
                ["duration"] = Duration(seconds),
                ["start_location"] = Location(stops[i]),
                ["end_location"] = Location(stops[i + 1]),
                ["html_instructions"] = $"Procedi verso <b>{WebUtility.HtmlEncode(endAddress)}</b>",
                ["maneuver"] = "straight",
                ["polyline"] = new JsonObject { ["points"] = Geo.Encode(legPoints) },
                ["travel_mode"] = "DRIVING"
            }),
            ["traffic_speed_entry"] = new JsonArray(),
            ["via_waypoint"] = new JsonArray()
        });
    }

    return Results.Json(new JsonObject
    {
        ["geocoded_waypoints"] = new JsonArray(stops.Select(s => (JsonNode)new JsonObject
        {
            ["geocoder_status"] = "OK",
            ["place_id"] = Nearest(s)?.place_id ?? $"{s.Lat.ToString(CultureInfo.InvariantCulture)},{s.Lng.ToString(CultureInfo.InvariantCulture)}",
            ["types"] = new JsonArray((Nearest(s)?.types ?? ["street_address"]).Select(t => (JsonNode)t!).ToArray())
        }).ToArray()),
        ["routes"] = new JsonArray(new JsonObject
        {
            ["bounds"] = new JsonObject
            {
                ["northeast"] = Location(new Point(routePoints.Max(p => p.Lat), routePoints.Max(p => p.Lng))),
                ["southwest"] = Location(new Point(routePoints.Min(p => p.Lat), routePoints.Min(p => p.Lng)))
            },
            ["copyrights"] = "Dati mappa: GoogleMapsApi stand-in",
            ["legs"] = legs,
            ["overview_polyline"] = new JsonObject { ["points"] = Geo.Encode(routePoints) },
            ["summary"] = string.Join(" - ", stops.Select(s => Nearest(s)?.name).Where(n => n is not null).Distinct()),
            ["warnings"] = new JsonArray(),
            ["waypoint_order"] = new JsonArray(Enumerable.Range(0, Math.Max(0, stops.Count - 2)).Select(i => (JsonNode)i).ToArray())
        }),
        ["status"] = "OK"
    });
});

app.MapGet("/maps/api/place/autocomplete/json", (string? input, string? location, string? origin) =>
{
    if (string.IsNullOrWhiteSpace(input))
        return Results.Json(new JsonObject { ["predictions"] = new JsonArray(), ["status"] = "INVALID_REQUEST" });

    var bias = Point.Parse(location);
    var from = Point.Parse(origin);
    // Every matching place is returned, nearest to location first, with no cap of five predictions
    // as Google applies.
    var found = places.Where(p => p.name.Contains(input.Trim(), StringComparison.OrdinalIgnoreCase))
        .OrderBy(p => bias is null ? 0 : Geo.DistanceM(bias.Value, p.Point))
        .ToList();

    var predictions = new JsonArray(found.Select(p =>
    {
        var description = $"{p.name}, {p.secondary_text}";
        var offset = p.name.IndexOf(input.Trim(), StringComparison.OrdinalIgnoreCase);
        var match = new JsonObject { ["length"] = input.Trim().Length, ["offset"] = offset };
        var terms = new JsonArray();
        var termOffset = 0;
        foreach (var term in description.Split(", "))
        {
            terms.Add(new JsonObject { ["offset"] = termOffset, ["value"] = term });
            termOffset += term.Length + 2;
        }

        var prediction = new JsonObject
        {
            ["description"] = description,
            ["id"] = p.place_id,
            ["matched_substrings"] = new JsonArray(match.DeepClone()),
            ["place_id"] = p.place_id,
            ["reference"] = p.place_id,
            ["structured_formatting"] = new JsonObject
            {
                ["main_text"] = p.name,
                ["main_text_matched_substrings"] = new JsonArray(match),
                ["secondary_text"] = p.secondary_text
            },
            ["terms"] = terms,
            ["types"] = new JsonArray(p.types.Append("geocode").Select(t => (JsonNode)t!).ToArray())
        };
        if (from is not null)
            prediction["distance_meters"] = (int)Math.Round(Geo.DistanceM(from.Value, p.Point));
        return (JsonNode)prediction;
    }).ToArray());

    return Results.Json(new JsonObject
    {
        ["predictions"] = predictions, ["status"] = found.Count > 0 ? "OK" : "ZERO_RESULTS"
    });
});

app.MapGet("/maps/api/place/details/json", (string? place_id) =>
{
    var place = places.FirstOrDefault(p => p.place_id == place_id);
    if (place is null)
        return Results.Json(new JsonObject
        {
            ["html_attributions"] = new JsonArray(),
            ["status"] = string.IsNullOrEmpty(place_id) ? "INVALID_REQUEST" : "NOT_FOUND"
        });

    return Results.Json(new JsonObject
    {
        ["html_attributions"] = new JsonArray(),
        ["result"] = new JsonObject
        {
            ["address_components"] = place.address_components.DeepClone(),
            ["adr_address"] = WebUtility.HtmlEncode(place.formatted_address),
            ["formatted_address"] = place.formatted_address,
            ["geometry"] = new JsonObject
            {
                ["location"] = Location(place.Point),
                ["viewport"] = new JsonObject
                {
                    ["northeast"] = Location(new Point(place.lat + 0.01, place.lng + 0.01)),
                    ["southwest"] = Location(new Point(place.lat - 0.01, place.lng - 0.01))
                }
            },
            ["icon"] = "",
            ["id"] = place.place_id,
            ["name"] = place.name,
            ["place_id"] = place.place_id,
            ["reference"] = place.place_id,
            ["scope"] = "GOOGLE",
            ["types"] = new JsonArray(place.types.Select(t => (JsonNode)t!).ToArray()),
            ["url"] = $"{root}/maps/place/{place.place_id}",
            ["utc_offset"] = RomeUtcOffsetMinutes(),
            ["vicinity"] = place.secondary_text.Split(", ")[0]
        },
        ["status"] = "OK"
    });
});

Console.WriteLine($"GoogleMapsApi listening on {root}/maps/api");
app.Run();

KnownPlace? Nearest(Point point) => places
    .Where(p => Geo.DistanceM(point, p.Point) <= addressRadiusM)
    .MinBy(p => Geo.DistanceM(point, p.Point));

KnownPlace NearestAnywhere(Point point) => places.MinBy(p => Geo.DistanceM(point, p.Point))!;

string Address(Point point) =>
    Nearest(point)?.formatted_address ??
    $"{point.Lat.ToString("F5", CultureInfo.InvariantCulture)},{point.Lng.ToString("F5", CultureInfo.InvariantCulture)}";

static JsonObject Location(Point point) => new() { ["lat"] = Math.Round(point.Lat, 7), ["lng"] = Math.Round(point.Lng, 7) };

static JsonObject Distance(int meters) => new()
{
    ["text"] = meters < 1000
        ? $"{meters} m"
        : $"{(meters / 1000.0).ToString(meters < 100000 ? "0.#" : "0", CultureInfo.InvariantCulture)} km",
    ["value"] = meters
};

static JsonObject Duration(int seconds)
{
    var minutes = Math.Max(1, (int)Math.Round(seconds / 60.0));
    var text = minutes < 60
        ? $"{minutes} min"
        : $"{minutes / 60} h {minutes % 60} min";
    return new JsonObject { ["text"] = text, ["value"] = seconds };
}

static int RomeUtcOffsetMinutes()
{
    try
    {
        return (int)TimeZoneInfo.FindSystemTimeZoneById("Europe/Rome").GetUtcOffset(DateTime.UtcNow).TotalMinutes;
    }
    catch (TimeZoneNotFoundException)
    {
        return 60;
    }
}

/// <summary>
/// A place of places.json; names are those of the file.
/// </summary>
sealed class KnownPlace
{
    public string place_id { get; set; } = "";
    public string name { get; set; } = "";
    public string secondary_text { get; set; } = "";
    public string formatted_address { get; set; } = "";
    public double lat { get; set; }
    public double lng { get; set; }
    public List<string> types { get; set; } = [];
    /// <summary>
    /// The land the place is on; places without one are on the European mainland.
    /// </summary>
    public string landmass { get; set; } = "Europa";
    public JsonArray address_components { get; set; } = [];

    public Point Point => new(lat, lng);
}
