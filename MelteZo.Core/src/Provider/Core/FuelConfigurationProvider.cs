/*
 * An injectable source of fuel types, products and brands. Unlike FuelBrandProvider, it gives
 * brands without a CallResult.
 */
using MelteZo.Core;
using MelteZo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface FuelConfigurationProvider : Injectable
{
    Task<IEnumerable<FuelType>> GetFuelTypes();

    Task<IEnumerable<FuelProduct>> GetFuelProducts();

    Task<IEnumerable<FuelBrand>> GetFuelBrands();
}
