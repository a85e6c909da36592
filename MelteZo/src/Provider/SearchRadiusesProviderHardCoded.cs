using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

/// <summary>
/// The radiuses offered around the map (5, 10, 20, 50) and along a route (5, 10, 25, 50), in the
/// unit asked for.
/// </summary>
public class SearchRadiusesProviderHardCoded : SearchRadiusesProvider
{
    private static readonly int[] SearchRadiusValues = [5, 10, 20, 50];
    private static readonly int[] DirectionRadiusValues = [5, 10, 25, 50];
    private const string DefaultUnitOfMeasure = "km";

    public Task<IEnumerable<SearchRadius>> GetSearchRadiuses(string unitOfMeasure) =>
        Task.FromResult(SearchRadiusValues.Select(value => new SearchRadius { Value = value, UnitOfMeasure = unitOfMeasure }));

    /// <summary>
    /// Null for an id that names no radius.
    /// </summary>
    public async Task<SearchRadius> GetSearchRadius(string id) =>
        (await GetSearchRadiuses(DefaultUnitOfMeasure)).FirstOrDefault(radius => radius.Id == id);

    public Task<IEnumerable<DirectionRadius>> GetDirectionRadiuses(string unitOfMeasure) =>
        Task.FromResult(DirectionRadiusValues.Select(value => new DirectionRadius { Value = value, UnitOfMeasure = unitOfMeasure }));

    public async Task<DirectionRadius> GetDirectionRadius(string id) =>
        (await GetDirectionRadiuses(DefaultUnitOfMeasure)).FirstOrDefault(radius => radius.Id == id);
}
