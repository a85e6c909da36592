/*
 * Fetches a charging station's prices from a remote API and maps them onto the app's charging
 * price model. The public method loads the app configuration for the API root and timeout and
 * requests the station's price list. It then loads the known charging types and the current
 * currency and hands everything to the private mapper. The mapper matches each price entry to one
 * of the station's charging types by connector prefix and picks its energy, parking and session
 * components. It builds validity rules through one of two helpers, chosen by which parking
 * dimension is present, and any failure becomes a non-OK call result with a null price list.
 */
using MelteZo.Core.Model;
using MelteZo.Dto;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Provider.Core;
using Flurl;
using Flurl.Http;

namespace MelteZo.Provider.Api.Remote
{
    public class ChargingPriceProviderApi : Core.ChargingPriceProvider
    {
        private AppConfigurationProvider ConfigurationProvider { get; }
        private EvConfigurationProvider EvConfigurationProvider { get; }
        private CurrencyProvider CurrencyProvider { get; }

        public ChargingPriceProviderApi(AppConfigurationProvider configurationProvider, EvConfigurationProvider evConfigurationProvider, Provider.Core.CurrencyProvider currencyProvider)
        {
            ConfigurationProvider = configurationProvider;
            EvConfigurationProvider = evConfigurationProvider;
            CurrencyProvider = currencyProvider;
        }

        /// <summary>
        /// On success this returns OK and the mapped list. On any exception, cancellation through
        /// the token included, the status comes from the exception and the list stays null, so
        /// callers must check the result before using the prices.
        /// </summary>
        public async Task<(CallResult result, IEnumerable<MelteZo.Core.Model.ChargingPrice> prices)> GetChargingPrices(DisplayChargingStation chargingStation, CancellationToken cancellationToken)
        {
            IList<MelteZo.Core.Model.ChargingPrice> chargingPrices = null;
            CallResult result;

            try
            {
                var appConfig = await ConfigurationProvider.GetAppConfiguration();
                // Builds root/locations/station id/prices and deserializes the JSON body, with the
                // timeout set to the configured number of seconds.
                var dtos = await appConfig.VeltalixApiRoot.AppendPathSegment("locations")
                                                         .AppendPathSegment(chargingStation.Id)
                                                         .AppendPathSegment("prices")
                                                         .WithTimeout(TimeSpan.FromSeconds(appConfig.ApiCallTimeoutS))
                                                         .WithHeader("Accept", "*/*")
                                                         .WithHeader("X-Client-Id", "YOUR_CLIENT_ID")
                                                         .WithHeader("X-Client-Secret", "YOUR_CLIENT_SECRET")
                                                         .GetJsonAsync<DtoChargingPricesRoot>(cancellationToken: cancellationToken);

                var chargingTypes = await EvConfigurationProvider.GetChargingTypes();
                var currentCurrency = CurrencyProvider.GetCurrentCurrency();
                // The mapping runs inside the try, so exceptions thrown while mapping also become
                // a call result instead of escaping.
                chargingPrices = GetChargingPrices(dtos.data, chargingStation, chargingTypes, currentCurrency).ToList();
                result = CallResult.Ok;
            }
            catch (Exception e)
            {
                result = e.ToCallStatus();
                await e.GetErrorResponse();
            }

            return (result, chargingPrices);
        }

        private static IEnumerable<MelteZo.Core.Model.ChargingPrice> GetChargingPrices(IEnumerable<DtoChargingPrices> dtos, DisplayChargingStation chargingStation, IEnumerable<ChargingType> chargingTypes, Currency currency)
        {
            var list = new List<MelteZo.Core.Model.ChargingPrice>();
            var allChargingTypes = chargingTypes.ToList();
            foreach (var chargingPrice in dtos)
            {
                // The first station charging type whose ConnectorId is a case-insensitive prefix
                // of the entry's connector wins, so connector "CCS2-1" matches ConnectorId "ccs2".
                // Entries with no match are dropped.
                var displayChargingType = chargingStation.ChargingTypes.FirstOrDefault(x => chargingPrice.connector.StartsWith(x.ConnectorId, StringComparison.CurrentCultureIgnoreCase));
                if (displayChargingType == null)
                    continue;
                // Casting to a nullable makes FirstOrDefault yield null when no known type has
                // that id, instead of a default struct, and such entries are dropped too.
                var chargingType = allChargingTypes.Where(x => x.Id == displayChargingType.Id).Cast<ChargingType?>().FirstOrDefault();
                if (chargingType == null)
                    continue;

                // Only the first component of each dimension is used, and dimension names are
                // compared case-sensitively.
                var energy = chargingPrice.price_components.FirstOrDefault(x => x.price_dimension == "ENERGY");
                var parkingTime = chargingPrice.price_components.FirstOrDefault(x => x.price_dimension == "PARKING_TIME");
                var session = chargingPrice.price_components.FirstOrDefault(x => x.price_dimension == "SESSION");
                var timeBoundParking = chargingPrice.price_components.FirstOrDefault(x => x.price_dimension == "TIME");

                Price? energyCost = null;
                Price? parkingTimeCost = null;
                Price? sessionCost = null;
                PriceComponentValidity parkingTimeCostValidity = null;

                if (energy != null)
                {
                    energyCost = new Price(currency, energy.price.incl_vat);
                }
                // PARKING_TIME takes precedence: a TIME component sets the parking cost only when
                // no PARKING_TIME component exists, and then its validity is marked time-bound.
                if (parkingTime != null)
                {
                    parkingTimeCost = new Price(currency, parkingTime.price.incl_vat);
                    parkingTimeCostValidity = GetParkingPriceValidity(parkingTime.validity);
                }
                else if (timeBoundParking != null)
                {
                    parkingTimeCost = new Price(currency, timeBoundParking.price.incl_vat);
                    parkingTimeCostValidity = GetTimeBoundParkingPriceValidity(timeBoundParking.validity);
                }
                if (session != null)
                {
                    sessionCost = new Price(currency, session.price.incl_vat);
                }

                // Each entry is stamped with the local current time, and any missing component
                // stays null.
                var chargingTypeCost = new MelteZo.Core.Model.ChargingPrice(chargingType.Value, energyCost, parkingTimeCost, sessionCost, parkingTimeCostValidity, DateTime.Now);
                list.Add(chargingTypeCost);
            }

            return list;
        }

        /// <summary>
        /// Builds a non-time-bound validity from the first weekday schema, carrying the minutes to
        /// skip after the first dimension. A null validity or an empty schema list gives null.
        /// </summary>
        private static PriceComponentValidity GetParkingPriceValidity(DtoPriceComponentValidity dto)
        {
            var schema = dto?.days_of_week_validity_schema.FirstOrDefault();
            if (schema == null)
                return null;

            var parkingTimeCostValidity = new PriceComponentValidity(
                isTimeBound: false,
                schema.monday,
                schema.tuesday,
                schema.wednesday,
                schema.thursday,
                schema.friday,
                schema.saturday,
                schema.sunday,
                schema.utc_start_time_in_minutes,
                schema.utc_end_time_in_minutes,
                dto.time_to_skip_after_first_dimension_type_inMinutes
            );
            return parkingTimeCostValidity;
        }

        /// <summary>
        /// Same shape as the parking validity, but time-bound, and it carries the minutes after
        /// session start instead of the skip minutes.
        /// </summary>
        private static PriceComponentValidity GetTimeBoundParkingPriceValidity(DtoPriceComponentValidity dto)
        {
            if (dto == null)
                return null;
            var schema = dto.days_of_week_validity_schema.FirstOrDefault();
            if (schema == null)
                return null;

            var parkingTimeCostValidity = new PriceComponentValidity(
                isTimeBound: true,
                schema.monday,
                schema.tuesday,
                schema.wednesday,
                schema.thursday,
                schema.friday,
                schema.saturday,
                schema.sunday,
                schema.utc_start_time_in_minutes,
                schema.utc_end_time_in_minutes,
                dto.time_after_session_start_in_minutes
            );
            return parkingTimeCostValidity;
        }
    }
}
