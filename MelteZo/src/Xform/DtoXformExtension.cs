/*
 * Converts backend DTOs into model objects, and a signup candidate back into a DTO, through
 * extension methods. Collection converters call the single-item ones, and nested conversions go
 * from service station to charging station to charging points. Lookup lists for fuel products,
 * connector types and charging types, plus a currency, are passed in by the caller and threaded
 * through the nested calls. Status codes, power types and brand ids are mapped to model values
 * here, and unrecognised values fall back to defaults. The methods keep no state of their own.
 */
using System.Globalization;
using MelteZo.Dto;
using MelteZo.Extension;
using MelteZo.Model;
using Microsoft.Maui.Devices.Sensors;
using Currency = MelteZo.Model.Currency;

namespace MelteZo.Xform;

public static class DtoXformExtension
{
    
    public static Customer ToCustomer(this DtoLoginData loginData)
    {
        return new Customer(
            loginData.account_ref,
            loginData.username,
            loginData.name,
            loginData.surname
        );
    }

    public static FuelCard ToFuelCard(this DtoFuelCard dto)
    {
        // Matching is exact and case-sensitive, and both code sets in each arm are accepted. Any
        // other value, null included, falls to Inactive.
        FuelCardStatus cardStatus = dto.status switch
        {
            "ATTIVA" or "ACTIVE" => FuelCardStatus.Active,
            "BLOCCATA" or "BLOCKED" => FuelCardStatus.Blocked,
            "SOSPESA" or "SUSPENDED" => FuelCardStatus.Suspended,
            "IN SPEDIZIONE" or "IN_SHIPPING" => FuelCardStatus.InShipping,
            "IN REALIZZATA" or "IN REALIZZAZIONE" or "PRODUCED" or "IN_PROGRESS" => FuelCardStatus.InProduction,
            _ => FuelCardStatus.Inactive
        };

        return new FuelCard(
            cardStatus,
            dto.card_ref.ToString(CultureInfo.InvariantCulture),
            dto.expiry_date,
            dto.card_number,
            dto.embossed_line_2,
            dto.embossed_line_3,
            dto.consumed_amount,
            dto.available_amount,
            dto.monthly_limit,
            dto.Option_EV != 0
        );
    }

    public static IEnumerable<FuelCard> ToFuelCards(this IEnumerable<DtoFuelCard> dtos)
    {
        // Select is deferred, so each enumeration of the result runs the conversion again.
        return dtos.Select(d => d.ToFuelCard());
    }

    public static FuelCardBalance ToFuelCardBalance(this DtoFuelCardBalance dto)
    {
        // If the date does not parse, the return value is ignored and updateDate stays
        // DateTime.MinValue.
        DateTime.TryParse(dto.update_date, out var updateDate);
        
        return new FuelCardBalance(
            dto.card_ref,
            dto.available_amount,
            dto.consumed_amount,
            dto.monthly_limit,
            updateDate
        );
    }

    public static FuelCardTransaction ToFuelCardTransaction(this DtoFuelCardTransaction dto)
    {
        return new FuelCardTransaction(
            dto.transaction_ref,
            dto.product_description,
            dto.city,
            dto.station_name,
            dto.brand,
            dto.amount_inc_vat,
            dto.quantity,
            dto.unit_price_inc_vat,
            dto.site_location,
            dto.transaction_date,
            dto.Option_EV != 0
        );
    }

    public static IEnumerable<FuelCardTransaction> ToFuelCardTransactions(this IEnumerable<DtoFuelCardTransaction> dtos)
    {
        return dtos.Select(d => d.ToFuelCardTransaction());
    }

    public static FuelPrice ToFuelPrice(this DtoFuelPrice dto, FuelProduct fuelProduct, Currency currency)
    {
        // If the date does not parse, updateDate stays DateTime.MinValue. A missing price becomes
        // a null Price rather than zero.
        DateTime.TryParse(dto.update_date, out var updateDate);
        return new FuelPrice(
            fuelProduct,
            dto.price.HasValue ? new Price(currency, dto.price.Value) : null,
            updateDate
        );
    }

    public static IEnumerable<FuelPrice> ToFuelPrices(this DtoFuelPrices dto, IEnumerable<FuelProduct> fuelProducts,
        Currency currency)
    {
        var results = new List<FuelPrice>();
        // Materialised once so that the six lookups below do not enumerate the caller's sequence
        // again.
        var fuelProductsList = fuelProducts.ToList();
        // Each product field that is present adds one price, so the result holds between zero and
        // six items, in the fixed order gasoline, super gasoline, diesel, super diesel, methane,
        // gpl. The string passed to the lookup is the product id.
        if (dto.gasoline != null)
        {
            var fuelProduct = MelteZoFuels.GetFuelProductById("gasoline", fuelProductsList);
            var fuelPrice = dto.gasoline.Value.ToFuelPrice(fuelProduct, currency);
            results.Add(fuelPrice);
        }

        if (dto.super_gasoline != null)
        {
            var fuelProduct = MelteZoFuels.GetFuelProductById("superGasoline", fuelProductsList);
            var fuelPrice = dto.super_gasoline.Value.ToFuelPrice(fuelProduct, currency);
            results.Add(fuelPrice);
        }

        if (dto.diesel != null)
        {
            var fuelProduct = MelteZoFuels.GetFuelProductById("diesel", fuelProductsList);
            var fuelPrice = dto.diesel.Value.ToFuelPrice(fuelProduct, currency);
            results.Add(fuelPrice);
        }

        if (dto.super_diesel != null)
        {
            var fuelProduct = MelteZoFuels.GetFuelProductById("superDiesel", fuelProductsList);
            var fuelPrice = dto.super_diesel.Value.ToFuelPrice(fuelProduct, currency);
            results.Add(fuelPrice);
        }

        if (dto.methane != null)
        {
            var fuelProduct = MelteZoFuels.GetFuelProductById("methane", fuelProductsList);
            var fuelPrice = dto.methane.Value.ToFuelPrice(fuelProduct, currency);
            results.Add(fuelPrice);
        }

        if (dto.gpl != null)
        {
            var fuelProduct = MelteZoFuels.GetFuelProductById("gpl", fuelProductsList);
            var fuelPrice = dto.gpl.Value.ToFuelPrice(fuelProduct, currency);
            results.Add(fuelPrice);
        }

        return results;
    }

    public static ChargingType GetChargingType(this DtoChargingStation dto,
        IEnumerable<ChargingType> chargingTypes)
    {
        // Map a charging type dynamically depending on the EVSE power type
        switch (dto.power_type)
        {
            case "DC":
                // First throws InvalidOperationException when chargingTypes holds no entry with
                // the requested id.
                return chargingTypes.First(x => x.Id == "ultraFast");
            case "AC_1_PHASE":
                return chargingTypes.First(x => x.Id == "standard");
            case "AC_3_PHASE":
                return chargingTypes.First(x => x.Id == "fast");
            default:
                // Unknown or null power types are treated like single-phase AC.
                return chargingTypes.First(x => x.Id == "standard");
        }   
    }
    
    public static IEnumerable<ChargingPoint> GetChargingPoints(this DtoChargingStation dto,
        string serviceStationId,
        IEnumerable<ConnectorType> connectorTypes,
        IEnumerable<ChargingType> chargingTypes)
    {
        var results = new List<ChargingPoint>();
        // Materialised because the charging type is looked up again for every matching connector.
        var chargingTypesList  = chargingTypes.ToList();
        
        foreach (var connType in connectorTypes)
        {
            // In order to know if a particular connector is supported by the station check if
            // the connector_x field has the same defpower code as that of the connector type
            // available.
            if (dto.connector_1?.ToLower() != connType.DeftPowerCode.ToLower() &&
                dto.connector_2?.ToLower() != connType.DeftPowerCode.ToLower() &&
                dto.connector_3?.ToLower() != connType.DeftPowerCode.ToLower() &&
                dto.connector_4?.ToLower() != connType.DeftPowerCode.ToLower() &&
                dto.connector_5?.ToLower() != connType.DeftPowerCode.ToLower()) continue;
            
            // find the charging type available for this evse.
            var chargingType = dto.GetChargingType(chargingTypesList);
            // Keep in mind that the backend doesn't currently provide per-charger info regarding pricing or charging times.
            // Right now, pricing information is station-wise, hence really supposed to reside in ChargingStation.
            var chargingPoint = new ChargingPoint(dto.evse_ref, serviceStationId, connType, chargingType, null, dto.availability);
            // All points from one station share dto.evse_ref as their id and get the same charging
            // type, because both come from the station rather than from the connector.
            results.Add(chargingPoint);
        }

        return results;
    }

    public static ChargingStation ToChargingStation(this DtoChargingStation dto,
        string serviceStationId,
        IEnumerable<ConnectorType> connectorTypes,
        IEnumerable<ChargingType> chargingTypes)
    {
        return new ChargingStation(
            dto.loacation_ref, 
            dto.evse_ref,
            dto.GetChargingPoints(serviceStationId,
                connectorTypes ,
                chargingTypes)
            );
    }

    public static ServiceStation ToServiceStation(this DtoServiceStation dto,
        IEnumerable<FuelProduct> fuelProducts,
        IEnumerable<ConnectorType> connectorTypes,
        IEnumerable<ChargingType> chargingTypes,
        Currency currency)
    {
        // The invariant culture keeps the id string free of locale formatting.
        var servicedStationId = dto.gas_station_ref.ToString(CultureInfo.InvariantCulture);

        Location? location = null;
        double dtoLat;
        double dtoLon;
        // NumberStyles.Any with the invariant culture takes '.' as the decimal separator. For
        // example, "45.46" parses as 45.46.
        var validLat = double.TryParse(dto.lat, NumberStyles.Any, CultureInfo.InvariantCulture, out dtoLat);
        var validLon = double.TryParse(dto.lon, NumberStyles.Any, CultureInfo.InvariantCulture, out dtoLon);
        // A location is set only when both coordinates parse. If either one fails, the station has
        // no location at all.
        if (validLat && validLon)
        {
            location = new Location(dtoLat, dtoLon);
        }
        
        var address = new MelteZoAddress(
            dto.street,
            dto.city
        );

        var fuelProductsList = fuelProducts.ToList();

        // Self-service and served prices are converted separately against the same product list
        // and currency.
        var selfPrices = dto.prices.self.ToFuelPrices(fuelProductsList, currency);
        var servedPrices = dto.prices.served.ToFuelPrices(fuelProductsList, currency);

        IEnumerable<ChargingStation>? chargingStations = null;
        // A station whose ev value equals the default counts as having no charger, and
        // chargingStations stays null rather than empty. Otherwise it holds exactly one charging
        // station.
        if (!dto.ev.Equals(default(DtoChargingStation)))
        {
            var chargingStation = dto.ev.ToChargingStation(
                dto.gas_station_ref.ToString(),
                connectorTypes ,
                chargingTypes);
            chargingStations = [chargingStation];
        }
        
        // The flags are true only for the value 1.
        return new ServiceStation(
            servicedStationId,
            dto.name,
            location, 
            address,
            dto.distance,
            dto.brand,
            servedPrices,
            selfPrices,
            chargingStations,
            dto.carWash == 1,
            dto.hvo100a == 1
        );
    }

    public static IList<ServiceStation> ToServiceStations(this IList<DtoServiceStation> dtos,
        IEnumerable<FuelProduct> fuelProducts,
        IEnumerable<ConnectorType> connectorTypes,
        IEnumerable<ChargingType> chargingTypes,
        Currency currency)
    {
        // ToList makes the conversion eager. Each station materialises fuelProducts again inside
        // ToServiceStation.
        return dtos
            .Select(d => d.ToServiceStation(fuelProducts, connectorTypes, chargingTypes, currency))
            .ToList();
    }

    public static IEnumerable<FuelBrand> ToFuelBrands(this DtoFuelBrands dtos, string otherBrandsDescription)
    {
        return dtos.data.brands.ToFuelBrands(otherBrandsDescription);
    }

    public static IEnumerable<FuelBrand> ToFuelBrands(this IEnumerable<string> brandIds, string otherBrandsDescription)
    {
        var fuelBrands = new List<FuelBrand>();
        string? othersBrand = null;
        var order = 0;

        foreach (var brandId in brandIds)
        {
            // A non-null id that equals its own lower-case form is taken as the catch-all brand.
            // This includes ids with no letters at all. If several ids qualify, the last one wins
            // and the others are dropped. A null id goes to the else branch.
            if (brandId != null && brandId.ToLower().Equals(brandId))
            {
                othersBrand = brandId;
            }
            else
            {
                // The id is used as its own description, and order counts only the brands kept
                // here.
                var fuelBrand = new FuelBrand(brandId, brandId, order);
                fuelBrands.Add(fuelBrand);
                order++;
            }
        }

        if (othersBrand != null)
        {
            // The catch-all brand goes last, with otherBrandsDescription as its description. For
            // example, ["ABC", "others", "XYZ"] gives ABC at 0, XYZ at 1 and others at 2.
            var fuelBrand = new FuelBrand(othersBrand, otherBrandsDescription, order);
            fuelBrands.Add(fuelBrand);
        }

        // Orders are assigned in ascending order already, so the sort leaves this sequence
        // unchanged.
        fuelBrands.Sort((b1, b2) => b1.Order.CompareTo(b2.Order));
        return fuelBrands;
    }

    public static IEnumerable<ChargingPointAvailability> ToChargingPointAvailabilities(
        this IEnumerable<DtoServiceStation> dtos)
    {
        var results = new List<ChargingPointAvailability>();
        foreach (var dto in dtos)
        {
            // Stations without a charger are skipped, so the result can hold fewer items than the
            // input but never more than one per station.
            if (dto.ev.Equals(default(DtoChargingStation))) continue;
            var chargingStation = dto.ev;
            var serviceStationId = dto.gas_station_ref.ToString();
            var chargingPointId = chargingStation.evse_ref;
            var availability = chargingStation.availability;

            var chargingPointAvailability = new ChargingPointAvailability(serviceStationId, chargingPointId, availability);
            results.Add(chargingPointAvailability);
        }

        return results;
    }

    public static Agreement ToAgreement(this DtoAgreement dto)
    {
        return new Agreement(dto.id, dto.orderId, dto.description, dto.required);
    }

    public static IEnumerable<Agreement> ToAgreements(this DtoAgreements dtos)
    {
        return dtos.data.Select(a => a.ToAgreement());
    }

    public static IEnumerable<Place> ToPlaces(this DtoGooglePlacesResult dtos)
    {
        return dtos.predictions.Select(dto => dto.ToPlace()).ToList();
    }

    public static Place ToPlace(this DtoPrediction dto)
    {
        // The second term is used as the province when there are at least two terms. Otherwise the
        // secondary formatting text is used.
        var provinceName = dto.terms.Count >= 2
            ? dto.terms[1].value
            : dto.structured_formatting.secondary_text;

        var address = dto.description; 
        var placeID = dto.place_id; 
        string? locality = address; 
        string? postalOrProvinceCode = provinceName;

        // Predictions carry no coordinates, so latitude and longitude stay null.
        double? lat = null;
        double? lng = null;
        // Metres are converted to kilometres, for example 2500 becomes 2.5.
        double? distance = dto.distance_meters / 1000.0;

        return new Place(placeID, locality, postalOrProvinceCode, lat, lng, distance);
    }

    public static Place ToPlace(this DtoGooglePlaceDetailResult placeDetail)
    {
        string? placeID = placeDetail.result.place_id;
        string? locality = placeDetail.result.name;

        // Finds the first address component whose long name is a case-insensitive prefix of the
        // place name. The next component is then taken as the code.
        DtoAddressComponent? provinceComponent = placeDetail.result.address_components
            .FirstOrDefault(ac => ac.long_name != null && locality.StartsWith(ac.long_name, StringComparison.OrdinalIgnoreCase));

        string? postalOrProvinceCode;
        if (provinceComponent != null)
        {
            int index = placeDetail.result.address_components.IndexOf(provinceComponent);
            // If the matched component is the last one, there is no following component and the
            // code is null.
            postalOrProvinceCode = index + 1 < placeDetail.result.address_components.Count
                ? placeDetail.result.address_components[index + 1].long_name
                : null;
        }
        else
        {
            // With no matching component, the second component is used. For example, with
            // components [A, B, C] and no match, B's long name is taken.
            postalOrProvinceCode = placeDetail.result.address_components.Count > 1
                ? placeDetail.result.address_components[1].long_name
                : null;
        }

        double? lat = placeDetail.result.geometry.location.lat;
        double? lng = placeDetail.result.geometry.location.lng;
        
        return new Place(placeID, locality, postalOrProvinceCode, lat, lng);
    }

    public static AppConfiguration ToAppConfiguration(this DtoRemoteConfiguration dto, string webPagesBaseUri)
    {
        var data = dto.data;
        
        // Arguments are positional and must follow the AppConfiguration constructor order.
        return new AppConfiguration(
            data.default_service_station_search_distance_km,
            data.two_letter_iso_fallback_language_name,
            data.api_call_timeout_s,
            data.veltalix_api_root,
            data.password_regex,
            data.number_of_transactions_in_page,
            data.selected_card_delay_ms,
            data.privacy_uri,
            data.service_stations_search_radius_m,
            data.map_place_holder_bottom_left_lat,
            data.map_place_holder_bottom_left_lon,
            data.map_place_holder_top_right_lat,
            data.map_place_holder_top_right_lon,
            data.fallback_map_center_lat,
            data.fallback_map_center_lon,
            data.gps_timeout_s,
            data.default_map_radius_m,
            data.max_number_of_service_stations_in_home_page,
            data.search_in_this_area_trigger_distance_m,
            data.max_autocomplete_service_stations,
            data.max_date_humanizer_days_offset,
            data.search_radiuses_km.ToArray(),
            [5, 10, 25, 50],
            data.obsolete_price_past_days,
            data.allowed_locales.ToArray(),
            data.address_search_trigger_time_ms,
            data.address_search_trigger_min_length,
            data.address_search_timeout_ms,
            data.pin_display_self_destruction_timer_ms,
            data.disclaimer_message,
            webPagesBaseUri
            );
    }

    public static DtoConsent ToDto(this int agreementId, bool didConsent)
    {
        return new DtoConsent(didConsent, agreementId);
    }

    public static IEnumerable<DtoConsent> ToDtoAgreements(this IEnumerable<int> agreementIds, bool didConsent)
    {
        return agreementIds.Select(a => a.ToDto(didConsent));
    }

    public static DtoSignupCustomer ToDto(this CandidateCustomer candidateCustomer)
    {
        // ToList makes a mutable list, so the opted-out consents can be appended to it. Opted-in
        // ids come first with true, then opted-out ids with false.
        var dtoAgreements = candidateCustomer.OptedInAgreementIds
            .Select(a => a.ToDto(true))
            .ToList();
        var dtoAgreementsPt2 = candidateCustomer.OptedOutAgreementIds
            .Select(a => a.ToDto(false));
        dtoAgreements.AddRange(dtoAgreementsPt2);

        var result = new DtoSignupCustomer(candidateCustomer.FirstName,
            candidateCustomer.LastName, candidateCustomer.Email, candidateCustomer.Password, dtoAgreements.ToArray());
        return result;
    }
}
