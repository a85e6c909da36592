/*
 * Supplies display-ready charging types. It awaits the charging types from the injected EV
 * configuration provider and converts them with ToDisplayChargingTypes, keeping no state other
 * than that provider.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;

namespace MelteZo.Provider;

public class EmbeddedChargingTypeProviderConfiguration(
    EvConfigurationProvider evConfigurationProvider)
    : EmbeddedChargingTypeProvider
{
    
    EvConfigurationProvider EvConfigurationProvider { get; } = evConfigurationProvider;
    
    public async Task<IEnumerable<DisplayChargingType>> GetChargingTypes()
    {
        
        return (await EvConfigurationProvider.GetChargingTypes()).ToDisplayChargingTypes();

    }
}
