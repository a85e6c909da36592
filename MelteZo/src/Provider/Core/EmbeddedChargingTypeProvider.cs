/*
 * Declares an asynchronous source that yields charging types as DisplayChargingType items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelteZo.Model;

namespace MelteZo.Provider.Core
{
    public interface EmbeddedChargingTypeProvider
    {
        Task<IEnumerable<DisplayChargingType>> GetChargingTypes();
    }
}
