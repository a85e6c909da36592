/*
 * An injectable source of EV charging and connector types. Both are asynchronous and have no
 * CallResult.
 */
using MelteZo.Core;
using MelteZo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface EvConfigurationProvider : Injectable
{
    Task<IEnumerable<ChargingType>> GetChargingTypes();

    Task<IEnumerable<ConnectorType>> GetConnectorTypes();
}
