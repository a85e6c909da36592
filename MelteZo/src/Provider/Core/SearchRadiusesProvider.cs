/*
 * Declares lookups for search radiuses and direction radiuses, listed for a given unit of measure
 * or fetched one at a time by string ID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelteZo.Model;

namespace MelteZo.Provider.Core
{
    public interface SearchRadiusesProvider
    {
        Task<IEnumerable<SearchRadius>> GetSearchRadiuses(string unitOfMeasure);
        Task<SearchRadius> GetSearchRadius(string id);

        Task<IEnumerable<DirectionRadius>> GetDirectionRadiuses(string unitOfMeasure);
        Task<DirectionRadius> GetDirectionRadius(string id);
    }
}
