// Stands in for the Veltalix API, the app's backend, and for its remote configuration and the web
// pages the app opens for sign-up and password recovery. A minimal API on 127.0.0.1 with its data
// in memory, seeded from seed.json beside it.
//
//   dotnet run --project stubs/VeltalixApi -- --port 5080 [--token-lifetime-seconds 300]
//       [--refresh-token-lifetime-seconds 2592000] [--transactions-in-page 5]
//       [--pin-display-ms 60000]
//
// The last two set the remote configuration's number_of_transactions_in_page and
// pin_display_self_destruction_timer_ms.
//
// One-time codes (sign-up, password recovery, change of email) are printed on the console.
using System.Globalization;
using System.Text.Json.Nodes;
using VeltalixApi;

var port = IntOption(args, "--port", 5080);
var accessTokenLifetime = TimeSpan.FromSeconds(IntOption(args, "--token-lifetime-seconds", 300));
var refreshTokenLifetime = TimeSpan.FromSeconds(IntOption(args, "--refresh-token-lifetime-seconds", 30 * 24 * 3600));
var transactionsInPage = IntOption(args, "--transactions-in-page", 5);
var pinDisplayMs = IntOption(args, "--pin-display-ms", 60000);
var root = $"http://127.0.0.1:{port}";

var backend = new Backend(Seed.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")), new Jwt(),
    accessTokenLifetime, refreshTokenLifetime);

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls(root);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var invariant = CultureInfo.InvariantCulture;

// A failure of the backend is answered with its status and DtoErrorResult body.
app.Use(async (context, next) =>
{
    try
    {
        await next(context);
    }
    catch (ApiError e) when (!context.Response.HasStarted)
    {
        context.Response.StatusCode = e.Status;
        await context.Response.WriteAsJsonAsync(ErrorBody(e));
    }
});

// API calls carry the client headers or a customer's bearer token; the configuration and the web
// pages are open.
app.Use(async (context, next) =>
{
    var path = context.Request.Path;
    var isOpen = path.StartsWithSegments("/configuration") || path.StartsWithSegments("/web") ||
                 path.StartsWithSegments("/privacy");
    var hasClientHeaders = !string.IsNullOrEmpty(context.Request.Headers["X-Client-Id"]) &&
                           !string.IsNullOrEmpty(context.Request.Headers["X-Client-Secret"]);
    if (!isOpen && !hasClientHeaders && string.IsNullOrEmpty(context.Request.Headers.Authorization))
        throw new ApiError(401, "CLIENT_UNAUTHORIZED", "Client id and secret are required");

    await next(context);
});

#region Configuration and pages

app.MapGet("/configuration", () => Results.Json(new JsonObject
{
    ["meta"] = Meta(),
    ["data"] = new JsonObject
    {
        ["default_service_station_search_distance_km"] = 10,
        ["two_letter_iso_fallback_language_name"] = "it",
        ["api_call_timeout_s"] = 30,
        ["veltalix_api_root"] = root,
        ["password_regex"] = Backend.PasswordRegex,
        ["number_of_transactions_in_page"] = transactionsInPage,
        ["selected_card_delay_ms"] = 500,
        ["privacy_uri"] = $"{root}/privacy",
        ["service_stations_search_radius_m"] = 10000,
        ["map_place_holder_bottom_left_lat"] = 36.6,
        ["map_place_holder_bottom_left_lon"] = 6.6,
        ["map_place_holder_top_right_lat"] = 47.1,
        ["map_place_holder_top_right_lon"] = 18.5,
        ["fallback_map_center_lat"] = 45.4642,
        ["fallback_map_center_lon"] = 9.19,
        ["default_map_radius_m"] = 5000,
        ["gps_timeout_s"] = 10,
        ["max_number_of_service_stations_in_home_page"] = 50,
        ["search_in_this_area_trigger_distance_m"] = 1000,
        ["max_autocomplete_service_stations"] = 5,
        ["max_date_humanizer_days_offset"] = 7,
        ["search_radiuses_km"] = new JsonArray(5, 10, 20, 50),
        ["obsolete_price_past_days"] = 7,
        ["allowed_locales"] = new JsonArray("it", "en"),
        ["address_search_trigger_time_ms"] = 500,
        ["address_search_trigger_min_length"] = 3,
        ["address_search_timeout_ms"] = 10000,
        ["pin_display_self_destruction_timer_ms"] = pinDisplayMs,
        ["disclaimer_message"] = "I prezzi mostrati sono indicativi e possono differire da quelli praticati alla stazione."
    }
}));

app.MapGet("/privacy", () => Results.Content(Pages.Privacy(), "text/html; charset=utf-8"));

app.MapGet("/web/signup", (HttpRequest request) =>
    Results.Content(Pages.Signup(request.Query.ToDictionary(q => q.Key, q => q.Value.ToString()), null),
        "text/html; charset=utf-8"));

app.MapPost("/web/signup", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var fields = form.ToDictionary(f => f.Key, f => f.Value.ToString());
    var consents = new Dictionary<int, bool>();
    foreach (var (key, value) in fields)
    {
        if (int.TryParse(key, NumberStyles.None, invariant, out var agreementId))
            consents[agreementId] = bool.TryParse(value, out var isOn) && isOn;
    }

    try
    {
        backend.SignUp(fields.GetValueOrDefault("name"), fields.GetValueOrDefault("surname"),
            fields.GetValueOrDefault("email"), fields.GetValueOrDefault("password"), consents, true);
        return Results.Redirect("/web/signup/completed");
    }
    catch (ApiError e)
    {
        return Results.Content(Pages.Signup(fields, Pages.Text(e)), "text/html; charset=utf-8", statusCode: e.Status);
    }
});

app.MapGet("/web/signup/completed", () => Results.Content(Pages.SignupCompleted(), "text/html; charset=utf-8"));

app.MapGet("/web/password-recovery", () =>
    Results.Content(Pages.RecoveryEmail(null, null), "text/html; charset=utf-8"));

app.MapPost("/web/password-recovery", async (HttpRequest request) =>
{
    var email = (await request.ReadFormAsync())["email"].ToString();
    try
    {
        backend.RequestRecovery(email);
        return Results.Content(Pages.RecoveryCode(email, null), "text/html; charset=utf-8");
    }
    catch (ApiError e)
    {
        return Results.Content(Pages.RecoveryEmail(email, Pages.Text(e)), "text/html; charset=utf-8", statusCode: e.Status);
    }
});

app.MapPost("/web/password-recovery/confirm", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var email = form["email"].ToString();
    try
    {
        if (form["password"] != form["password_confirmation"])
            throw new ApiError(400, "PASSWORDS_DIFFER", "Le password non coincidono");
        backend.SaveRecoveredPassword(email, form["password"], form["otp"]);
        return Results.Redirect("/web/password-recovery/completed");
    }
    catch (ApiError e)
    {
        return Results.Content(Pages.RecoveryCode(email, Pages.Text(e)), "text/html; charset=utf-8", statusCode: e.Status);
    }
});

app.MapGet("/web/password-recovery/completed", () =>
    Results.Content(Pages.RecoveryCompleted(), "text/html; charset=utf-8"));

#endregion

#region Customer account

app.MapPost("/login", (LoginBody body) => Ok(body.grant_type switch
{
    "password" => backend.SignIn(body.username, body.password),
    "refresh" => backend.Refresh(body.refresh_token),
    _ => throw new ApiError(400, "GRANT_UNKNOWN", "grant_type must be password or refresh")
}));

app.MapPost("/customers", (SignupBody body) =>
{
    var consents = (body.consents ?? []).GroupBy(c => c.id).ToDictionary(g => g.Key, g => g.Last().value);
    var customer = backend.SignUp(body.name, body.surname, body.username, body.password, consents, false);
    return Results.Json(new JsonObject
    {
        ["id"] = customer.id, ["email"] = customer.email, ["mobileNumber"] = null, ["identifier"] = null
    }, statusCode: 201);
});

app.MapPost("/customers/{email}/confirmation", (string email, OtpBody body) =>
{
    backend.ConfirmSignup(email, body.otp);
    return Ok(null);
});

app.MapPost("/password/recovery", (EmailBody body) =>
{
    backend.RequestRecovery(body.username);
    return Ok(null);
});

app.MapPost("/password/recovery/{email}/confirmation", (string email, OtpBody body) =>
{
    backend.ConfirmRecovery(email, body.otp);
    return Ok(null);
});

app.MapPut("/password/recovery/{email}", (string email, RecoveryBody body) =>
{
    backend.SaveRecoveredPassword(email, body.new_password, body.otp);
    return Ok(null);
});

app.MapPost("/otp", (EmailBody body) =>
{
    backend.ResendCodes(body.username);
    return Ok(null);
});

app.MapPut("/customers/{id}/email", (string id, EmailBody body, HttpRequest request) =>
{
    backend.RequestEmailChange(backend.Authorize(request.Headers.Authorization, id), body.username);
    return Ok(null);
});

app.MapPost("/customers/{id}/email/confirmation", (string id, OtpBody body, HttpRequest request) =>
{
    backend.ConfirmEmailChange(backend.Authorize(request.Headers.Authorization, id), body.otp);
    return Ok(null);
});

app.MapPut("/customers/{id}/password", (string id, PasswordChangeBody body, HttpRequest request) =>
{
    backend.ChangePassword(backend.Authorize(request.Headers.Authorization, id), body.old_password, body.new_password);
    return Ok(null);
});

app.MapPost("/logout", (SignoutBody body, HttpRequest request) =>
{
    backend.SignOut(request.Headers.Authorization, body.username);
    return Ok(null);
});

app.MapDelete("/customers/{id}", (string id, HttpRequest request) =>
{
    backend.Delete(backend.Authorize(request.Headers.Authorization, id));
    return Ok(null);
});

app.MapGet("/consents/{id}", (string id, HttpRequest request) =>
{
    var customer = backend.Authorize(request.Headers.Authorization, id);
    return Ok(new JsonArray(backend.Data.agreements.OrderBy(a => a.order_id).Select(a => (JsonNode)new JsonObject
    {
        ["value"] = customer.consents.GetValueOrDefault(a.id.ToString(invariant)),
        ["id"] = a.id
    }).ToArray()));
});

app.MapGet("/agreements", (string? language) =>
{
    var lang = (language ?? "it").ToLowerInvariant();
    return Ok(new JsonArray(backend.Data.agreements.OrderBy(a => a.order_id).Select(a => (JsonNode)new JsonObject
    {
        ["id"] = a.id,
        ["description"] = a.description.GetValueOrDefault(lang) ?? a.description.GetValueOrDefault("it"),
        ["required"] = a.required,
        ["orderId"] = a.order_id
    }).ToArray()));
});

#endregion

#region Fuel cards

app.MapGet("/customers/{id}/cards", (string id, HttpRequest request) =>
{
    var customer = backend.Authorize(request.Headers.Authorization, id);
    return Ok(new JsonArray(backend.Cards(customer).Select(c => (JsonNode)CardJson(c)).ToArray()));
});

app.MapPost("/customers/{id}/cards", (string id, PanBody body, HttpRequest request) =>
{
    backend.AddCard(backend.Authorize(request.Headers.Authorization, id), body.pan);
    return Ok(null);
});

app.MapDelete("/customers/{id}/cards/{cardId}", (string id, string cardId, HttpRequest request) =>
{
    backend.RemoveCard(backend.Authorize(request.Headers.Authorization, id), cardId);
    return Ok(null);
});

app.MapGet("/customers/{id}/cards/{cardId}/balance", (string id, string cardId, HttpRequest request) =>
{
    var card = backend.Card(backend.Authorize(request.Headers.Authorization, id), cardId);
    return Ok(new JsonObject
    {
        ["card_ref"] = card.card_ref.ToString(invariant),
        ["available_amount"] = card.monthly_limit - card.consumed_amount,
        ["consumed_amount"] = card.consumed_amount,
        ["monthly_limit"] = card.monthly_limit,
        ["update_date"] = DateTime.Now.ToString("s", invariant)
    });
});

app.MapGet("/customers/{id}/cards/{cardId}/transactions", (string id, string cardId, int? page, int? size, HttpRequest request) =>
{
    var card = backend.Card(backend.Authorize(request.Headers.Authorization, id), cardId);
    var (skip, take) = Paging(page, size);
    return Ok(new JsonArray(card.transactions.OrderBy(t => t.days_ago).Skip(skip).Take(take)
        .Select(t => (JsonNode)new JsonObject
        {
            ["product_description"] = t.product_description,
            ["city"] = t.city,
            ["station_name"] = t.station_name,
            ["brand"] = t.brand,
            ["amount_inc_vat"] = Math.Round(t.quantity * t.unit_price_inc_vat, 2),
            ["quantity"] = t.quantity,
            ["unit_price_inc_vat"] = t.unit_price_inc_vat,
            ["transaction_ref"] = t.transaction_ref,
            ["site_location"] = t.site_location,
            ["transaction_date"] = DaysAgo(t.days_ago),
            ["option_EV"] = t.product_description.StartsWith("EV", StringComparison.Ordinal) ? 1 : 0
        }).ToArray()));
});

app.MapGet("/customers/{id}/cards/{cardId}/pin", (string id, string cardId, HttpRequest request) =>
{
    var card = backend.Card(backend.Authorize(request.Headers.Authorization, id), cardId);
    if (card.status != "ACTIVE")
        throw new ApiError(403, "CARD_NOT_ACTIVE", "The PIN of a card that is not active is not shown");
    return Ok(new JsonObject { ["pin"] = card.pin });
});

#endregion

#region Stations

app.MapGet("/stations", (HttpRequest request) =>
{
    var query = request.Query;
    var isEv = bool.TryParse(query["ev"], out var ev) && ev;
    var lat = Number(query["lat"]);
    var lon = Number(query["lon"]);
    List<(SeedStation Station, double DistanceKm)> found;

    if (!string.IsNullOrEmpty(query["ids"]))
    {
        var ids = query["ids"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        found = backend.Data.stations
            .Where(s => ids.Contains(s.gas_station_ref.ToString(invariant)) && (!isEv || s.ev is not null))
            .Select(s => (s, lat is null || lon is null ? 0 : Backend.GreatCircleKm(lat.Value, lon.Value, s.lat, s.lon)))
            .ToList();
    }
    else
    {
        var distance = Number(query["distance"]);
        if (lat is null || lon is null || distance is null)
            throw new ApiError(400, "POSITION_REQUIRED", "lat, lon and distance (km) are required");

        var brands = string.IsNullOrEmpty(query["brands"])
            ? null
            : query["brands"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var (skip, take) = Paging(Number(query["page"]) is { } p ? (int)p : null,
            Number(query["size"]) is { } s ? (int)s : null);
        found = backend.FindStations(lat.Value, lon.Value, distance.Value,
                string.IsNullOrEmpty(query["name"]) ? null : query["name"].ToString(), isEv, brands,
                string.IsNullOrEmpty(query["fuel"]) ? null : query["fuel"].ToString())
            .Skip(skip).Take(take).ToList();
    }

    return Ok(new JsonArray(found.Select(f => (JsonNode)StationJson(f.Station, f.DistanceKm)).ToArray()));
});

app.MapGet("/stations/availability", (string? ids) =>
{
    var idList = (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    return Ok(new JsonArray(backend.Data.stations
        .Where(s => idList.Contains(s.gas_station_ref.ToString(invariant)))
        .Select(s => (JsonNode)StationJson(s, 0)).ToArray()));
});

app.MapGet("/stations/brands", () => Ok(new JsonObject
{
    ["brands"] = new JsonArray(backend.Data.brands.Select(b => (JsonNode)b).ToArray())
}));

app.MapGet("/locations/{id}/prices", (string id) =>
{
    var station = backend.Data.stations.FirstOrDefault(s => s.ev?.loacation_ref == id)
                  ?? throw new ApiError(404, "LOCATION_NOT_FOUND", "No charging location has this id");
    return Ok(station.ev!.prices.DeepClone());
});

#endregion

Console.WriteLine($"VeltalixApi listening on {root} (configuration at {root}/configuration)");
app.Run();

#region Helpers

static int IntOption(string[] args, string name, int defaultValue)
{
    var index = Array.IndexOf(args, name);
    return index >= 0 && index + 1 < args.Length
        ? int.Parse(args[index + 1], CultureInfo.InvariantCulture)
        : defaultValue;
}

static double? Number(string? text) =>
    double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;

/// <summary>
/// Pages start at 1; 20 items a page unless asked otherwise.
/// </summary>
static (int Skip, int Take) Paging(int? page, int? size)
{
    var pageNumber = page ?? 1;
    var pageSize = size ?? 20;
    if (pageNumber < 1 || pageSize < 1)
        throw new ApiError(400, "PAGING_INVALID", "page and size start at 1");

    return ((pageNumber - 1) * pageSize, pageSize);
}

static JsonObject Meta() => new() { ["messages"] = new JsonArray(), ["status"] = "OK" };

static IResult Ok(JsonNode? data)
{
    var body = new JsonObject { ["meta"] = Meta() };
    if (data is not null)
        body["data"] = data;
    return Results.Json(body);
}

static JsonObject ErrorBody(ApiError error) => new()
{
    ["meta"] = new JsonObject
    {
        ["messages"] = new JsonArray(new JsonObject
        {
            ["code"] = error.Code, ["text"] = error.Message, ["level"] = "ERROR"
        }),
        ["status"] = "ERROR"
    }
};

string DaysAgo(int days) => backend.Started.AddDays(-days).ToString("s", invariant);

JsonObject CardJson(SeedCard card) => new()
{
    ["status"] = card.status,
    ["card_ref"] = card.card_ref,
    ["expiry_date"] = card.expiry_date.ToString("s", invariant),
    ["card_number"] = card.pan,
    ["embossed_line_1"] = card.embossed_line_1,
    ["embossed_line_2"] = card.embossed_line_2,
    ["embossed_line_3"] = card.embossed_line_3,
    ["embossed_line_4"] = card.embossed_line_4,
    ["consumed_amount"] = card.consumed_amount,
    ["available_amount"] = card.monthly_limit - card.consumed_amount,
    ["monthly_limit"] = card.monthly_limit,
    ["Option_EV"] = card.option_ev
};

JsonObject FuelPrices(Dictionary<string, SeedPrice> prices)
{
    var json = new JsonObject();
    foreach (var (key, price) in prices)
        json[key] = new JsonObject { ["price"] = price.price, ["update_date"] = DaysAgo(price.days_ago) };
    return json;
}

JsonObject StationJson(SeedStation station, double distanceKm)
{
    var json = new JsonObject
    {
        ["name"] = station.name,
        ["distance"] = Math.Round(distanceKm, 3),
        ["street"] = station.street,
        ["city"] = station.city,
        ["brand"] = station.brand,
        ["lat"] = station.lat.ToString(invariant),
        ["lon"] = station.lon.ToString(invariant),
        ["gas_station_ref"] = station.gas_station_ref,
        ["prices"] = new JsonObject { ["served"] = FuelPrices(station.served), ["self"] = FuelPrices(station.self) },
        ["carWash"] = station.car_wash ? 1 : 0,
        ["hvo100a"] = station.hvo100a ? 1 : 0
    };
    if (station.ev is { } ev)
    {
        var evJson = new JsonObject { ["loacation_ref"] = ev.loacation_ref, ["evse_ref"] = ev.evse_ref };
        for (var i = 0; i < Math.Min(5, ev.connectors.Count); i++)
            evJson[$"connector_{i + 1}"] = ev.connectors[i];
        evJson["availability"] = ev.availability;
        evJson["power_type"] = ev.power_type;
        json["ev"] = evJson;
    }
    return json;
}

#endregion

record LoginBody(string? grant_type, string? username, string? password, string? refresh_token);
record ConsentBody(bool value, int id);
record SignupBody(string? name, string? surname, string? username, string? password, List<ConsentBody>? consents);
record OtpBody(string? otp);
record EmailBody(string? username);
record RecoveryBody(string? new_password, string? otp);
record PasswordChangeBody(string? old_password, string? new_password);
record SignoutBody(string? username, string? accessToken);
record PanBody(string? pan);
