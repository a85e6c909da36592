/*
 * Builds the starting direction filter. It awaits kilometre search radiuses and fuel, charging and
 * connector types from the injected providers, and drops list entries whose Id is "*". It then
 * picks a default for each filter, taking the fuel type from the current user in the store when
 * one is set. When fewer than two radiuses exist, it returns a default-constructed configuration
 * instead.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Ux;

namespace MelteZo.Provider;

public class EmbeddedDirectionProviderConfiguration(
    MelteZoStore store,
    SearchRadiusesProvider searchRadiusesProvider,
    EmbeddedFuelTypeProvider embeddedFuelTypeProvider,
    EmbeddedChargingTypeProvider embeddedChargingTypeProvider,
    EmbeddedConnectorTypeProvider embeddedConnectorTypeProvider) : DirectionProvider
{
    MelteZoStore Store { get; } = store;
    
    EmbeddedFuelTypeProvider EmbeddedFuelTypeProvider { get; } = embeddedFuelTypeProvider;
    
    SearchRadiusesProvider SearchRadiusesProvider { get; } = searchRadiusesProvider;
    
    EmbeddedChargingTypeProvider EmbeddedChargingTypeProvider { get; } = embeddedChargingTypeProvider;
    
    EmbeddedConnectorTypeProvider EmbeddedConnectorTypeProvider { get; } = embeddedConnectorTypeProvider;

    public async Task<DirectionFilterConfiguration> GetInitialFilterConfiguration(bool isShowingEv)
    {

        // Evaluates to null when the store has no state, no profile state or no current user;
        // every later read of the user is null-conditional for this reason.
        Utilizer? currentUtilizer = Store.State?.ProfileState?.CurrentUtilizer;

        List<AbstractFilterType>? radiuses = (await SearchRadiusesProvider.GetDirectionRadiuses("km"))
            .Select(radius => AbstractFilterType.FromDirectionRadius(radius)).ToList();
        
        // The second radius is the default, so a list of at least two is needed; otherwise the id
        // stays null and triggers the early return below.
        string? initialRadiusId = radiuses.Count >= 2 ? radiuses[1].Id : null;

        List<AbstractFilterType> fuelTypes = (await EmbeddedFuelTypeProvider.GetFuelTypes())
            .Where(i => i.Id != "*")
            .Select(fuelType => AbstractFilterType.FromDisplayFuelType(fuelType)).ToList();
        
        string? initialFuelTypeId = string.Empty;

        // Fuel default precedence: the user's direction-specific fuel type, then the user's
        // general fuel type, then the second filtered fuel type, then "gasoline". If the second
        // entry's Id is null, the id stays an empty string.
        if (!string.IsNullOrEmpty(currentUtilizer?.DirectionFuelTypeOrderId))
        {
            initialFuelTypeId = currentUtilizer?.DirectionFuelTypeOrderId;
        }
        else if (!string.IsNullOrEmpty(currentUtilizer?.FuelTypeOrderId))
        {
            initialFuelTypeId = currentUtilizer?.FuelTypeOrderId;
        }
        else if (fuelTypes.Count >= 2)
        {
            if (fuelTypes[1].Id is { } fuelTypeId)
            {
                initialFuelTypeId = fuelTypeId;
            }
        }
        else
        {
            initialFuelTypeId = "gasoline";
        }
        
        List<AbstractFilterType> chargingTypes = (await EmbeddedChargingTypeProvider.GetChargingTypes())
            .Where(i => i.Id != "*")
            .Select(chargingType => AbstractFilterType.FromDisplayChargingType(
                chargingType)).ToList();
        
        // First throws when every charging type was filtered out. The same holds for connector
        // types below, and both can throw before the radius check further down.
        string? initialChargingType = chargingTypes.First().Id;
        
        List<AbstractFilterType> connectorTypes = (await EmbeddedConnectorTypeProvider.GetConnectorTypes())
            .Where(i => i.Id != "*")
            .Select(connectorType => AbstractFilterType.FromDisplayConnectorType(
                connectorType)).ToList();
        
        string? initialConnectorType = connectorTypes.First().Id;

        // All four providers have already been called by this point, but the fuel, charging and
        // connector choices are discarded when no default radius exists.
        if (initialRadiusId is null) return new DirectionFilterConfiguration();
        
        // Arguments are positional: null and false first, then the chosen radius, fuel, charging
        // and connector ids, then the EV flag passed in by the caller.
        return new DirectionFilterConfiguration(
            null, 
            false,
            initialRadiusId,
            initialFuelTypeId,
            initialChargingType,
            initialConnectorType,
            isShowingEv);
    }
}
