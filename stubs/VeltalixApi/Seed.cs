// Stands in for the Veltalix API (the app's backend): the shape of seed.json, which is also the
// server's live data. Property names are those of the file.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VeltalixApi;

public sealed class Seed
{
    public List<string> brands { get; set; } = [];
    public List<SeedAgreement> agreements { get; set; } = [];
    public List<SeedCustomer> customers { get; set; } = [];
    public List<SeedCard> cards { get; set; } = [];
    public List<SeedStation> stations { get; set; } = [];

    public static Seed Load(string path)
    {
        var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip };
        return JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), options)!;
    }
}

public sealed class SeedAgreement
{
    public int id { get; set; }
    public int order_id { get; set; }
    public bool required { get; set; }
    /// <summary>
    /// The text by two-letter language, lower case.
    /// </summary>
    public Dictionary<string, string> description { get; set; } = [];
}

public sealed class SeedCustomer
{
    public long id { get; set; }
    public string email { get; set; } = "";
    public string password { get; set; } = "";
    public string name { get; set; } = "";
    public string surname { get; set; } = "";
    /// <summary>
    /// Agreement id to the customer's answer.
    /// </summary>
    public Dictionary<string, bool> consents { get; set; } = [];
    public List<int> cards { get; set; } = [];
    /// <summary>
    /// False until a customer signed up through the API confirms its email with the code.
    /// </summary>
    public bool confirmed { get; set; } = true;
}

public sealed class SeedCard
{
    public int card_ref { get; set; }
    public string pan { get; set; } = "";
    public string status { get; set; } = "";
    public DateTime expiry_date { get; set; }
    public string embossed_line_1 { get; set; } = "";
    public string embossed_line_2 { get; set; } = "";
    public string embossed_line_3 { get; set; } = "";
    public string embossed_line_4 { get; set; } = "";
    public decimal monthly_limit { get; set; }
    public decimal consumed_amount { get; set; }
    public int option_ev { get; set; }
    public string pin { get; set; } = "";
    public List<SeedTransaction> transactions { get; set; } = [];
}

public sealed class SeedTransaction
{
    public string transaction_ref { get; set; } = "";
    public int days_ago { get; set; }
    public string product_description { get; set; } = "";
    public string station_name { get; set; } = "";
    public string brand { get; set; } = "";
    public string city { get; set; } = "";
    public string site_location { get; set; } = "";
    public decimal quantity { get; set; }
    public decimal unit_price_inc_vat { get; set; }
}

public sealed class SeedStation
{
    public int gas_station_ref { get; set; }
    public string name { get; set; } = "";
    public string street { get; set; } = "";
    public string city { get; set; } = "";
    public string brand { get; set; } = "";
    public double lat { get; set; }
    public double lon { get; set; }
    public bool car_wash { get; set; }
    public bool hvo100a { get; set; }
    /// <summary>
    /// Price by the key of the fuel (gasoline, super_gasoline, diesel, super_diesel, gpl, methane).
    /// </summary>
    public Dictionary<string, SeedPrice> self { get; set; } = [];
    public Dictionary<string, SeedPrice> served { get; set; } = [];
    public SeedChargingStation? ev { get; set; }
}

public sealed class SeedPrice
{
    public decimal price { get; set; }
    public int days_ago { get; set; }
}

public sealed class SeedChargingStation
{
    public string loacation_ref { get; set; } = "";
    public string evse_ref { get; set; } = "";
    /// <summary>
    /// Up to five connector codes.
    /// </summary>
    public List<string> connectors { get; set; } = [];
    /// <summary>
    /// 0 occupied, 1 available, 2 under maintenance.
    /// </summary>
    public int availability { get; set; }
    public string power_type { get; set; } = "";
    /// <summary>
    /// The prices as the API serves them: connector and price_components.
    /// </summary>
    public JsonArray prices { get; set; } = [];
}
