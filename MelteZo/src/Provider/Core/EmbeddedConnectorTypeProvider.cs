/*
 * Declares an asynchronous source that yields connector types as DisplayConnectorType items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelteZo.Model;

namespace MelteZo.Provider.Core
{
    public interface EmbeddedConnectorTypeProvider
    {
        Task<IEnumerable<DisplayConnectorType>> GetConnectorTypes();
    }
}
