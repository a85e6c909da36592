/*
 * Loads the app configuration asynchronously, without a CallResult.
 */
using MelteZo.Model;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface AppConfigurationProvider
{
    Task<AppConfiguration> GetAppConfiguration();
}
