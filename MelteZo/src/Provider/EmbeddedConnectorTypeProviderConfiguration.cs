/*
 * Supplies display-ready connector types. It awaits the connector types from the injected EV
 * configuration provider and converts them with ToDisplayConnectorTypes, keeping no state other
 * than that provider.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;

namespace MelteZo.Provider;

public class EmbeddedConnectorTypeProviderConfiguration(
    EvConfigurationProvider evConfigurationProvider)
    : EmbeddedConnectorTypeProvider
{
    
    EvConfigurationProvider EvConfigurationProvider { get; } = evConfigurationProvider;
    
    public async Task<IEnumerable<DisplayConnectorType>> GetConnectorTypes()
    {
        
        return (await EvConfigurationProvider.GetConnectorTypes()).ToDisplayConnectorTypes();

    }
}
