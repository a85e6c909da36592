using MelteZo.Dto;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;
using Flurl.Http;

namespace MelteZo.Provider;

/// <summary>
/// The configuration served at Variables.RemoteConfigurationUri, with the web pages under
/// Variables.WebPagesBaseUri.
/// </summary>
public class AppConfigurationProviderRemote : AppConfigurationProvider
{
    #region Property

    /// <summary>
    /// The first configuration read; null until a read succeeds.
    /// </summary>
    private AppConfiguration? Configuration { get; set; }

    #endregion

    #region Command

    /// <summary>
    /// Reads the configuration once and keeps it; a failed read throws to the caller and the next
    /// call tries again.
    /// </summary>
    public async Task<AppConfiguration> GetAppConfiguration()
    {
        if (Configuration is null)
        {
            var dtoRemoteConfiguration = await Variables.RemoteConfigurationUri
                .WithHeader("Accept", "*/*")
                .GetJsonAsync<DtoRemoteConfiguration>();

            Configuration = dtoRemoteConfiguration.ToAppConfiguration(Variables.WebPagesBaseUri);
        }

        return Configuration.Value;
    }

    #endregion
}
