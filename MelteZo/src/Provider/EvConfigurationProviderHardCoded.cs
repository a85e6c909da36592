using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

/// <summary>
/// The charging types and connector types the app knows, written in code; each connector is
/// matched to the backend's connector codes by DeftPowerCode.
/// </summary>
public class EvConfigurationProviderHardCoded : EvConfigurationProvider
{
    public Task<IEnumerable<ChargingType>> GetChargingTypes() =>
        Task.FromResult<IEnumerable<ChargingType>>(
        [
            new ChargingType("*", "*"),
            new ChargingType("standard", "Standard"),
            new ChargingType("fast", "Rapida"),
            new ChargingType("ultraFast", "Ultra rapida")
        ]);

    public Task<IEnumerable<ConnectorType>> GetConnectorTypes() =>
        Task.FromResult<IEnumerable<ConnectorType>>(
        [
            new ConnectorType("*", "*", "*"),
            new ConnectorType("type2", "Type 2", "IEC_62196_T2"),
            new ConnectorType("ccs", "CCS Combo 2", "IEC_62196_T2_COMBO"),
            new ConnectorType("chademo", "CHAdeMO", "CHADEMO")
        ]);
}
