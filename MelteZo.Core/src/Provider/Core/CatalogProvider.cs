/*
 * Supplies the local NGettext catalog used for localization.
 */
using NGettext;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface CatalogProvider
{
    Task<ICatalog> GetLocalCatalog();
}
