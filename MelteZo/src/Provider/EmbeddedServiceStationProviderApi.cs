using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Service;
using MelteZo.Store;
using MelteZo.Xform;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Provider;

/// <summary>
/// Keeps the stations of the last search for lookups by id, finds stations by name through the
/// backend, and gives the filters a search starts with.
/// </summary>
public class EmbeddedServiceStationProviderApi(
    ServiceStationProvider serviceStationProvider,
    AppConfigurationProvider appConfigurationProvider,
    CatalogProvider catalogProvider,
    SearchRadiusesProvider searchRadiusesProvider,
    MelteZoStore store)
    : EmbeddedServiceStationProvider
{
    ServiceStationProvider ServiceStationProvider { get; } = serviceStationProvider;
    AppConfigurationProvider AppConfigurationProvider { get; } = appConfigurationProvider;
    CatalogProvider CatalogProvider { get; } = catalogProvider;
    SearchRadiusesProvider SearchRadiusesProvider { get; } = searchRadiusesProvider;
    MelteZoStore Store { get; } = store;

    public IList<DisplayServiceStation> ServiceStations { get; private set; } = new List<DisplayServiceStation>();

    public void SetServiceStations(IEnumerable<DisplayServiceStation> displayServiceStations)
    {
        ServiceStations = displayServiceStations.ToList();
    }

    /// <summary>
    /// Null when the last search found no station with that id.
    /// </summary>
    public Task<DisplayServiceStation> GetServiceStation(string serviceStationId) =>
        Task.FromResult(ServiceStations.FirstOrDefault(s => s.Id == serviceStationId));

    /// <summary>
    /// Stations whose name contains the text, within radius metres of the point, with their
    /// distance from distanceAnchorPoint; empty when the backend gives no answer.
    /// </summary>
    public async Task<IList<DisplayServiceStation>> GetServiceStations(string name, double latitude, double longitude,
        double radius, Location distanceAnchorPoint, bool isInEvContext)
    {
        var configuration = await AppConfigurationProvider.GetAppConfiguration();
        var (callResult, serviceStations) = await ServiceStationProvider.GetServiceStations(latitude, longitude,
            radius / 1000, 1, configuration.MaxAutocompleteServiceStations, name, isInEvContext);

        if (callResult != CallResult.Ok || serviceStations == null)
            return new List<DisplayServiceStation>();

        var catalog = await CatalogProvider.GetLocalCatalog();
        var displayServiceStations = serviceStations.ToDisplayServiceStations(isInEvContext, catalog,
            TimeSpan.FromDays(configuration.ObsoletePricePastDays));

        foreach (var displayServiceStation in displayServiceStations)
        {
            if (displayServiceStation.Latitude != null && displayServiceStation.Longitude != null)
                displayServiceStation.Distance = distanceAnchorPoint.CalculateDistance(
                    displayServiceStation.Latitude.Value, displayServiceStation.Longitude.Value, DistanceUnits.Kilometers);
        }

        ServiceStationDataInjector.InjectNames(displayServiceStations, catalog);

        return displayServiceStations;
    }

    /// <summary>
    /// Every brand, charging type and connector, nearest first, with the radius and the ordering
    /// fuel the utilizer chose last; the second radius and gasoline when it chose none.
    /// </summary>
    public async Task<SearchFilterConfiguration> GetInitialSearchFilterConfiguration(bool isEvSearch)
    {
        var utilizer = Store.State?.ProfileState?.CurrentUtilizer;
        var radiuses = (await SearchRadiusesProvider.GetSearchRadiuses("km")).ToList();
        var fuelTypeOrderId = string.IsNullOrEmpty(utilizer?.FuelTypeOrderId) ? "gasoline" : utilizer.FuelTypeOrderId;

        return new SearchFilterConfiguration
        {
            SearchType = SearchType.Near,
            FuelTypeIds = [fuelTypeOrderId],
            FuelBrandIds = [FuelBrand.WildcardFuelBrandId],
            ChargingTypeIds = ["*"],
            ConnectorTypeIds = ["*"],
            SearchRadiusId = (radiuses.FirstOrDefault(r => r.Value == utilizer?.ServiceStationDistanceKm) ?? radiuses[1]).Id,
            FuelTypeOrderId = fuelTypeOrderId,
            IsEvSearch = isEvSearch
        };
    }
}
