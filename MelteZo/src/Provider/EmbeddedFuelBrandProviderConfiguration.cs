/*
 * Supplies the embedded fuel brands by awaiting the fuel configuration provider's brands and
 * converting them with ToDisplayFuelBrands; nothing is kept here, so each call asks the provider
 * afresh.
 */
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;

namespace MelteZo.Provider;

public class EmbeddedFuelBrandProviderConfiguration(
    FuelConfigurationProvider fuelConfigurationProvider)
    : EmbeddedFuelBrandProvider
{
    FuelConfigurationProvider FuelConfigurationProvider { get; } = fuelConfigurationProvider;

    public async Task<IEnumerable<DisplayFuelBrand>> GetFuelBrands()
    {
        // Converts the fuel configuration brands into display brands.
        return (await FuelConfigurationProvider.GetFuelBrands()).ToDisplayFuelBrands();
    }
}
