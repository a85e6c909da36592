using MelteZo.Dto;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;
using Flurl;
using Flurl.Http;

namespace MelteZo.Provider;

/// <summary>
/// Service and charging stations from the Veltalix API (GET /stations and
/// /stations/availability), with the client headers. Distances are in kilometres and pages start
/// at 1.
/// </summary>
public class ServiceStationProviderApi : ServiceStationProvider
{
    #region Constructor

    public ServiceStationProviderApi(AppConfigurationProvider configurationProvider,
        FuelConfigurationProvider fuelConfigurationProvider, EvConfigurationProvider evConfigurationProvider,
        CurrencyProvider currencyProvider)
    {
        ConfigurationProvider = configurationProvider;
        FuelConfigurationProvider = fuelConfigurationProvider;
        EvConfigurationProvider = evConfigurationProvider;
        CurrencyProvider = currencyProvider;
    }

    #endregion

    #region Property

    private AppConfigurationProvider ConfigurationProvider { get; }
    private FuelConfigurationProvider FuelConfigurationProvider { get; }
    private EvConfigurationProvider EvConfigurationProvider { get; }
    private CurrencyProvider CurrencyProvider { get; }

    #endregion

    #region Command

    /// <summary>
    /// Stations whose name contains the given text.
    /// </summary>
    public async Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(double latitude, double longitude,
        double distance, int page, int size, string name, bool isEv)
    {
        return await GetServiceStations(url => GetAreaUrl(url, latitude, longitude, distance, page, size)
            .SetQueryParam("name", name)
            .SetQueryParam("ev", isEv));
    }

    public async Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(double latitude, double longitude,
        double distance, int page, int size, bool isEv)
    {
        return await GetServiceStations(url => GetAreaUrl(url, latitude, longitude, distance, page, size)
            .SetQueryParam("ev", isEv));
    }

    /// <summary>
    /// Stations of the given brands ("*" for all) that sell the given fuel type ("*" for any); an
    /// empty brand list or a null fuel type sets no filter.
    /// </summary>
    public async Task<(CallResult CallResult, IList<ServiceStation>? ServiceStations)> GetServiceStations(
        double latitude, double longitude, double distance, int page, int size, IEnumerable<string> fuelBrandIds,
        string fuelTypeId)
    {
        return await GetServiceStations(url =>
        {
            url = GetAreaUrl(url, latitude, longitude, distance, page, size);

            if (fuelBrandIds is not null && fuelBrandIds.Any())
            {
                url = url.SetQueryParam("brands", string.Join(",", fuelBrandIds));
            }

            if (fuelTypeId is not null)
            {
                url = url.SetQueryParam("fuel", fuelTypeId);
            }

            return url;
        });
    }

    /// <summary>
    /// Each station with a charging part gives the availability of its charging point; the others
    /// are left out.
    /// </summary>
    public async Task<(CallResult, IEnumerable<ChargingPointAvailability>?)> GetChargingPointsAvailability(
        IEnumerable<string> ids)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        try
        {
            var dtos = await CustomerTokenHandler.GetClientRequest(configuration, configuration.VeltalixApiRoot
                    .AppendPathSegment("stations")
                    .AppendPathSegment("availability")
                    .SetQueryParam("ids", string.Join(",", ids)))
                .GetJsonAsync<DtoServiceStations>();

            return (CallResult.Ok, dtos.data.ToChargingPointAvailabilities().ToList());
        }
        catch (Exception e)
        {
            var callResult = e.ToCallStatus();
            await e.GetErrorResponse();

            return (callResult, null);
        }
    }

    public async Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(IEnumerable<string> ids,
        bool isShowingEv)
    {
        return await GetServiceStations(url => url
            .SetQueryParam("ids", string.Join(",", ids))
            .SetQueryParam("ev", isShowingEv));
    }

    /// <summary>
    /// Only the stations that have a charging part.
    /// </summary>
    public async Task<(CallResult CallResult, IList<ServiceStation>? ServiceStations)> GetChargingStations(
        double latitude, double longitude, double distance, int page, int size)
    {
        return await GetServiceStations(url => GetAreaUrl(url, latitude, longitude, distance, page, size)
            .SetQueryParam("ev", true));
    }

    private static Url GetAreaUrl(Url url, double latitude, double longitude, double distance, int page, int size)
    {
        return url.SetQueryParam("lat", latitude)
            .SetQueryParam("lon", longitude)
            .SetQueryParam("distance", distance)
            .SetQueryParam("page", page)
            .SetQueryParam("size", size);
    }

    /// <summary>
    /// GET {root}/stations with the query the caller sets, mapped with the configured fuel
    /// products, connector and charging types and the current currency.
    /// </summary>
    private async Task<(CallResult, IList<ServiceStation>?)> GetServiceStations(Func<Url, Url> setQuery)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        try
        {
            var dtos = await CustomerTokenHandler.GetClientRequest(configuration,
                    setQuery(configuration.VeltalixApiRoot.AppendPathSegment("stations")))
                .GetJsonAsync<DtoServiceStations>();

            var fuelProducts = await FuelConfigurationProvider.GetFuelProducts();
            var connectorTypes = await EvConfigurationProvider.GetConnectorTypes();
            var chargingTypes = await EvConfigurationProvider.GetChargingTypes();
            var currency = CurrencyProvider.GetCurrentCurrency();

            return (CallResult.Ok, dtos.data.ToServiceStations(fuelProducts, connectorTypes, chargingTypes, currency));
        }
        catch (Exception e)
        {
            var callResult = e.ToCallStatus();
            await e.GetErrorResponse();

            return (callResult, null);
        }
    }

    #endregion
}
