/*
 * Supplies a base URL string.
 */
namespace MelteZo.Service.Core;

public interface BaseUrl
{
    string Get();
}
