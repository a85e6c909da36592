/*
 * Supplies the embedded fuel types by awaiting the fuel configuration provider's types and
 * converting them with ToDisplayFuelTypes; nothing is kept here, so each call asks the provider
 * afresh.
 */
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;

namespace MelteZo.Provider;

public class EmbeddedFuelTypeProviderConfiguration(
    FuelConfigurationProvider fuelConfigurationProvider)
    : EmbeddedFuelTypeProvider
{
    FuelConfigurationProvider FuelConfigurationProvider { get; } = fuelConfigurationProvider;

    public async Task<IEnumerable<DisplayFuelType>> GetFuelTypes()
    {
        // Converts the fuel configuration types into display types.
        return (await FuelConfigurationProvider.GetFuelTypes()).ToDisplayFuelTypes();
    }
}
