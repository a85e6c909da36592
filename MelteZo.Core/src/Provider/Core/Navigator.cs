/*
 * Turns an itinerary into directions.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface Navigator
{
    Task<Directions> GetDirections(Itinerary itinerary);
}
