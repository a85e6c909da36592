/*
 * Declares an asynchronous source that yields fuel brands as DisplayFuelBrand items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelteZo.Model;

namespace MelteZo.Provider.Core
{
    public interface EmbeddedFuelBrandProvider
    {
        Task<IEnumerable<DisplayFuelBrand>> GetFuelBrands();
    }
}
