/*
 * A generic store keyed by string id. Each write returns a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteZo.Service.Core;

public interface RealtimeDataStore<T>
{
    Task<bool> AddItemAsync(T item);

    /// <summary>
    /// One overload lets the store choose the id, and this one uses the id given.
    /// </summary>
    Task<bool> AddItemAsync(string id, T item);

    Task<bool> UpdateItemAsync(string id, T item);

    Task<bool> DeleteItemAsync(string id);

    Task<T> GetItemAsync(string id);

    /// <summary>
    /// Items come back as id and item pairs.
    /// </summary>
    Task<IEnumerable<(string, T)>> GetItemsAsync();
}
