/*
 * Declares an asynchronous source that yields fuel types as DisplayFuelType items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelteZo.Model;

namespace MelteZo.Provider.Core
{
    public interface EmbeddedFuelTypeProvider
    {
        Task<IEnumerable<DisplayFuelType>> GetFuelTypes();
    }
}
