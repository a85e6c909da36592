/*
 * Loads fuel brands, with a CallResult and a list that may be null.
 */
using MelteZo.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface FuelBrandProvider
{
    Task<(CallResult, IEnumerable<FuelBrand>?)> GetFuelBrands();
}
