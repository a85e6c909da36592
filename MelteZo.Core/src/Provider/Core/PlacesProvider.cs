/*
 * Searches places by text and loads the details of one place.
 */
using MelteZo.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface PlacesProvider
{
    /// <summary>
    /// Both coordinates are nullable, so a search can run without a position.
    /// </summary>
    Task<IEnumerable<Place>> GetPlaces(string query, Double? latitude, Double? longitude);

    /// <summary>
    /// The result is nullable when no place is found.
    /// </summary>
    Task<Place?> GetDetailedPlace(String placeId);
}
