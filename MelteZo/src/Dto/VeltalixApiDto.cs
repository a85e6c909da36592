/*
 * Request and reply shapes for an API covering sign-in, sign-up, sign-out, password and token
 * calls, remote settings, and service stations with fuel prices and charging points. Most types
 * are readonly structs filled once through their constructors, so a change means building a new
 * value; WithMethane and WithPrices do this by copying every other field. Replies nest:
 * DtoRemoteConfiguration wraps meta and data, DtoServiceStations wraps a station list, and
 * DtoSigninResult wraps login data. A default struct value skips the constructor and leaves every
 * string, list and array null.
 */
namespace MelteZo.Dto
{
    /// <summary>
    /// The constructor takes non-nullable objects but stores them in nullable properties. The phone
    /// number and identifier are typed object, so their contents are not checked here.
    /// </summary>
    public readonly struct DtoMappUser(long id, string email, object mobileNumber, object identifier)
    {
        public long     id           { get; } = id;
        public string   email        { get; } = email;
        public object?  mobileNumber { get; } = mobileNumber;
        public object?  identifier   { get; } = identifier;
    }

    public readonly struct DtoOtp(string otp)
    {
        public string otp { get; } = otp;
    }

    public readonly struct DtoPasswordChange(string old_password, string new_password)
    {
        public string old_password { get; } = old_password;
        public string new_password { get; } = new_password;
    }

    public readonly struct DtoPasswordRecovery(string new_password, string otp)
    {
        public string new_password { get; } = new_password;
        public string otp          { get; } = otp;
    }

    /// <summary>
    /// The only constructor always sets grant_type to "refresh", so only the refresh token varies.
    /// A default value skips the constructor and leaves both strings null.
    /// </summary>
    public readonly struct DtoRefreshToken
    {
        public string grant_type { get; }
        public string refresh_token { get; }

        public DtoRefreshToken(string refreshToken)
        {
            grant_type    = "refresh";
            refresh_token = refreshToken;
        }
    }

    /// <summary>
    /// Unlike most types here this is a class, so it is passed by reference. The status and the
    /// message list are stored as given, with no check.
    /// </summary>
    public class DtoConfigurationMeta
    {
        public List<object> messages { get; }
        public string       status   { get; }

        public DtoConfigurationMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status   = status;
        }
    }

    /// <summary>
    /// Settings read from the remote configuration; each name's suffix gives its unit (_s seconds,
    /// _ms milliseconds, _m metres, _km kilometres). Every property is fixed after construction
    /// except veltalix_api_root and gps_timeout_s, which have setters and can be overwritten later.
    /// </summary>
    public class DtoConfigurationData
    {
        public int default_service_station_search_distance_km { get; }
        public string two_letter_iso_fallback_language_name { get; }
        public double api_call_timeout_s { get; }
        public string veltalix_api_root { get; set; }
        public string password_regex { get; }
        public int number_of_transactions_in_page { get; }
        public int selected_card_delay_ms { get; }
        public string privacy_uri { get; }
        public int service_stations_search_radius_m { get; }
        /// <summary>
        /// These four values give two corners of a map rectangle, bottom-left and top-right, as
        /// latitude and longitude.
        /// </summary>
        public double map_place_holder_bottom_left_lat { get; }
        public double map_place_holder_bottom_left_lon { get; }
        public double map_place_holder_top_right_lat { get; }
        public double map_place_holder_top_right_lon { get; }
        public double fallback_map_center_lat { get; }
        public double fallback_map_center_lon { get; }
        public int default_map_radius_m { get; }
        public int gps_timeout_s { get; set; }
        public int max_number_of_service_stations_in_home_page { get; }
        public int search_in_this_area_trigger_distance_m { get; }
        public int max_autocomplete_service_stations { get; }
        public int max_date_humanizer_days_offset { get; }
        /// <summary>
        /// The list is stored by reference, not copied, so later changes to the caller's list show
        /// through here; the same holds for allowed_locales.
        /// </summary>
        public List<int> search_radiuses_km { get; }
        public int obsolete_price_past_days { get; }
        public List<string> allowed_locales { get; }
        public int address_search_trigger_time_ms { get; }
        public int address_search_trigger_min_length { get; }
        public int address_search_timeout_ms { get; }
        /// <summary>
        /// Non-nullable even though the constructor accepts null for it.
        /// </summary>
        public int pin_display_self_destruction_timer_ms { get; }
        public string disclaimer_message { get; }

        /// <summary>
        /// Takes one parameter per property, with matching names. Since most properties have no
        /// setter, this constructor is the only way to fill them.
        /// </summary>
        public DtoConfigurationData(
            int          default_service_station_search_distance_km,
            string       two_letter_iso_fallback_language_name,
            double       api_call_timeout_s,
            string       veltalix_api_root,
            string       password_regex,
            int          number_of_transactions_in_page,
            int          selected_card_delay_ms,
            string       privacy_uri,
            int          service_stations_search_radius_m,
            double       map_place_holder_bottom_left_lat,
            double       map_place_holder_bottom_left_lon,
            double       map_place_holder_top_right_lat,
            double       map_place_holder_top_right_lon,
            double       fallback_map_center_lat,
            double       fallback_map_center_lon,
            int          default_map_radius_m,
            int          gps_timeout_s,
            int          max_number_of_service_stations_in_home_page,
            int          search_in_this_area_trigger_distance_m,
            int          max_autocomplete_service_stations,
            int          max_date_humanizer_days_offset,
            List<int>    search_radiuses_km,
            int          obsolete_price_past_days,
            List<string> allowed_locales,
            int          address_search_trigger_time_ms,
            int          address_search_trigger_min_length,
            int          address_search_timeout_ms,
            int? pin_display_self_destruction_timer_ms,
            string       disclaimer_message)

        {
            this.default_service_station_search_distance_km = default_service_station_search_distance_km;
            this.two_letter_iso_fallback_language_name = two_letter_iso_fallback_language_name;
            this.api_call_timeout_s = api_call_timeout_s;
            this.veltalix_api_root = veltalix_api_root;
            this.password_regex = password_regex;
            this.number_of_transactions_in_page = number_of_transactions_in_page;
            this.selected_card_delay_ms = selected_card_delay_ms;
            this.privacy_uri = privacy_uri;
            this.service_stations_search_radius_m = service_stations_search_radius_m;
            this.map_place_holder_bottom_left_lat = map_place_holder_bottom_left_lat;
            this.map_place_holder_bottom_left_lon = map_place_holder_bottom_left_lon;
            this.map_place_holder_top_right_lat = map_place_holder_top_right_lat;
            this.map_place_holder_top_right_lon = map_place_holder_top_right_lon;
            this.fallback_map_center_lat = fallback_map_center_lat;
            this.fallback_map_center_lon = fallback_map_center_lon;
            this.default_map_radius_m = default_map_radius_m;
            this.gps_timeout_s = gps_timeout_s;
            this.max_number_of_service_stations_in_home_page = max_number_of_service_stations_in_home_page;
            this.search_in_this_area_trigger_distance_m = search_in_this_area_trigger_distance_m;
            this.max_autocomplete_service_stations = max_autocomplete_service_stations;
            this.max_date_humanizer_days_offset = max_date_humanizer_days_offset;
            this.search_radiuses_km = search_radiuses_km;
            this.obsolete_price_past_days = obsolete_price_past_days;
            this.allowed_locales  = allowed_locales;
            this.address_search_trigger_time_ms = address_search_trigger_time_ms;
            this.address_search_trigger_min_length = address_search_trigger_min_length;
            this.address_search_timeout_ms = address_search_timeout_ms;
            // A null timer falls back to 60 * 1000 = 60000 ms, one minute. Any given value is kept
            // as it is, even 0.
            this.pin_display_self_destruction_timer_ms = pin_display_self_destruction_timer_ms ?? 60 * 1000;
            this.disclaimer_message = disclaimer_message;
        }
    }
    

    /// <summary>
    /// Envelope of a configuration reply: meta carries the status and messages, data the settings.
    /// Both are class references, so copies of this struct share them.
    /// </summary>
    public readonly struct DtoRemoteConfiguration
    {
        public DtoConfigurationMeta meta { get; }
        public DtoConfigurationData data { get; }

        public DtoRemoteConfiguration(DtoConfigurationMeta meta, DtoConfigurationData data)
        {
            this.meta = meta;
            this.data = data;
        }
    }

    /// <summary>
    /// The price may be null. update_date is kept as a raw string and is not parsed here.
    /// </summary>
    public readonly struct DtoFuelPrice(decimal? price, string update_date)
    {
        public decimal? price { get; } = price;
        public string update_date { get; } = update_date;
    }

    /// <summary>
    /// One optional price per fuel grade. A null grade means no entry at all, which differs from an
    /// entry that is present but has a null price.
    /// </summary>
    public readonly struct DtoFuelPrices(DtoFuelPrice? gasoline, DtoFuelPrice? super_gasoline, DtoFuelPrice? diesel, DtoFuelPrice? super_diesel, DtoFuelPrice? gpl, DtoFuelPrice? methane)
    {
        public DtoFuelPrice? gasoline { get; } = gasoline;
        public DtoFuelPrice? super_gasoline { get; } = super_gasoline;
        public DtoFuelPrice? diesel { get; } = diesel;
        public DtoFuelPrice? super_diesel { get; } = super_diesel;
        public DtoFuelPrice? gpl { get; } = gpl;
        public DtoFuelPrice? methane { get; } = methane;

        /// <summary>
        /// Returns a new value with methane replaced and the other five grades copied over. The
        /// receiver is left unchanged because the struct is readonly.
        /// </summary>
        public DtoFuelPrices WithMethane(DtoFuelPrice methaneValue)
        {
            return new(gasoline, super_gasoline, diesel, super_diesel, gpl, methaneValue);
        }
    }

    /// <summary>
    /// Each station has two full price sets, one under served and one under self.
    /// </summary>
    public readonly struct DtoServiceStationPrices(DtoFuelPrices served, DtoFuelPrices self)
    {
        public DtoFuelPrices served { get; } = served;
        public DtoFuelPrices self { get; } = self;
    }

    /// <summary>
    /// Holds up to five connectors as separate strings. availability is an int whose values are not
    /// interpreted here.
    /// </summary>
    public readonly struct DtoChargingStation(
        string loacation_ref,
        string evse_ref,
        string connector_1,
        string connector_2,
        string connector_3,
        string connector_4, 
        string connector_5,
        int availability,
        string power_type)
    {
        public string loacation_ref { get; } = loacation_ref;
        public string evse_ref { get; } = evse_ref;
        public string connector_1 { get; } = connector_1;
        public string connector_2 { get; } = connector_2;
        public string connector_3 { get; } = connector_3;
        public string connector_4 { get; } = connector_4;
        public string connector_5 { get; } = connector_5;
        public int availability { get; } = availability;
        public string power_type { get; } = power_type;
    }

    /// <summary>
    /// lat and lon are strings, not numbers; carWash and hvo100a are nullable ints.
    /// </summary>
    public readonly struct DtoServiceStation(
        string name,
        double distance,
        string street,
        string city,
        string brand,
        string lat,
        string lon,
        int gas_station_ref,
        DtoServiceStationPrices prices,
        DtoChargingStation ev,
        int? carWash,
        int? hvo100a)
    {
        public string name { get; } = name;
        public double distance { get; } = distance;
        public string street { get; } = street;
        public string city { get; } = city;
        public string brand { get; } = brand;
        public string lat { get; } = lat;
        public string lon { get; } = lon;
        public int gas_station_ref { get; } = gas_station_ref;
        public DtoServiceStationPrices prices { get; } = prices;
        public DtoChargingStation ev { get; } = ev;
        public int? carWash { get; } = carWash;
        public int? hvo100a { get; } = hvo100a;

        /// <summary>
        /// Joins the two coordinate strings with '*': lat "45.4" and lon "9.1" give "45.4*9.1". The
        /// text is compared as written, so "45.40" and "45.4" yield different ids.
        /// </summary>
        public string LatLonId => lat + "*" + lon;

        /// <summary>
        /// Builds a copy with only the prices swapped, passing every other field through in
        /// constructor order. Adding a field to the struct means updating this call too.
        /// </summary>
        public DtoServiceStation WithPrices(DtoServiceStationPrices pricesValue)
        {
            return new(name, distance, street, city, brand, lat, lon, gas_station_ref, pricesValue, ev, carWash, hvo100a);
        }
    }

    /// <summary>
    /// Wraps the station list as the reply's data member; the list is shared, not copied.
    /// </summary>
    public readonly struct DtoServiceStations(List<DtoServiceStation> data)
    {
        public List<DtoServiceStation> data { get; } = data;
    }

    /// <summary>
    /// Session tokens with their lifetimes, plus the user's name fields. expiresIn and
    /// refreshExpiresIn are plain ints with no unit stated in the code.
    /// </summary>
    public readonly struct DtoLoginData(string accessToken, int expiresIn, int refreshExpiresIn, string refreshToken, string tokenType, int notBeforePolicy, string sessionState, string scope, string username, string name, string surname, string account_ref)
    {
        public string accessToken { get; } = accessToken;
        public int expiresIn { get; } = expiresIn;
        public int refreshExpiresIn { get; } = refreshExpiresIn;
        public string refreshToken { get; } = refreshToken;
        public string tokenType { get; } = tokenType;
        public int notBeforePolicy { get; } = notBeforePolicy;
        public string sessionState { get; } = sessionState;
        public string scope { get; } = scope;
        public string username { get; } = username;
        public string name { get; } = name;
        public string surname { get; } = surname;
        public string account_ref { get; } = account_ref;
    }

    public readonly struct DtoSigninResult(DtoLoginData data)
    {
        public DtoLoginData data { get; } = data;
    }

    /// <summary>
    /// Sign-out request that pairs the username with an access token.
    /// </summary>
    public readonly struct DtoSignout
    {
        public string username { get; }
        public string accessToken { get; }

        public DtoSignout(string username, string accessToken)
        {
            this.username = username;
            this.accessToken = accessToken;
        }
    }

    /// <summary>
    /// A consent answer: id says which consent, and value says whether it was given.
    /// </summary>
    public readonly struct DtoConsent(bool value, int id)
    {
        public bool value { get; } = value;

        public int id { get; } = id;
    }

    /// <summary>
    /// Sign-up request. consents is an array kept by reference, and a default value leaves it null
    /// rather than empty.
    /// </summary>
    public readonly struct DtoSignupCustomer(string name, string surname, string username, string password, DtoConsent[] consents)
    {
        public string name { get; } = name;
        public string surname { get; } = surname;
        public string username { get; } = username;
        public string password { get; } = password;
        public DtoConsent[] consents { get; } = consents;
    }
}
