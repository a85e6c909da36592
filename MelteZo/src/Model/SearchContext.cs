/*
 * Holds one immutable record of a station search: when it started and ended, what triggered it,
 * where it was centred, the filters in force and what it returned. A new search gets a fresh
 * Guid-based Id from the public constructor, which chains to the private one. Later stages make
 * updated copies with WithResults and WithNearbyPagePanelVisualState, which pass the existing Id
 * through, so every copy of one search keeps the same Id.
 */
using MelteZo.Ux;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly struct SearchContext
{
    /// <summary>
    /// Null only on a default(SearchContext), since every constructor path sets it.
    /// </summary>
    public string Id { get; }
    public CallResult? CallResult { get; }
    public DateTimeOffset SearchStartTime { get; }
    public DateTimeOffset? SearchEndTime { get; }
    public SearchTrigger Trigger { get; }
    public Location Center { get; }
    public DisplayServiceStation OriginatingServiceStation { get; }
    public DisplayPlace OriginatingPlace { get; }
    public int NumberOfRequestedResult { get; }
    public IList<ServiceStation> Results { get; }
    public SearchFilterConfiguration SearchFilterConfiguration { get; }
    public NearbyPagePanelVisualState? NearbyPagePanelVisualState { get; }

    /// <summary>
    /// Starts a new search record with a new Id; omitted optional arguments leave the originating
    /// station and place, call result, results and panel state null and the requested count at
    /// zero.
    /// </summary>
    public SearchContext(
        DateTimeOffset searchStartTime,
        DateTimeOffset? searchEndTime,
        SearchTrigger trigger,
        Location center,
        SearchFilterConfiguration searchFilterConfiguration,
        DisplayServiceStation originatingServiceStation = null,
        DisplayPlace originatingPlace = null,
        int numberOfRequestedResults = 0,
        CallResult? callResult = null,
        IList<ServiceStation> results = null,
        NearbyPagePanelVisualState? nearbyPagePanelVisualState = null)
        : this(Guid.NewGuid().ToString(), searchStartTime, searchEndTime, trigger, center, searchFilterConfiguration, originatingServiceStation, originatingPlace, numberOfRequestedResults, callResult, results, nearbyPagePanelVisualState)
    {
        SearchStartTime = searchStartTime;
        SearchEndTime = searchEndTime;
        Trigger = trigger;
        Center = center;
        SearchFilterConfiguration = searchFilterConfiguration;
        OriginatingServiceStation = originatingServiceStation;
        OriginatingPlace = originatingPlace;
        NumberOfRequestedResult = numberOfRequestedResults;
        CallResult = callResult;
        Results = results;
        NearbyPagePanelVisualState = nearbyPagePanelVisualState;
    }

    private SearchContext(
        string id,
        DateTimeOffset searchStartTime,
        DateTimeOffset? searchEndTime,
        SearchTrigger trigger,
        Location center,
        SearchFilterConfiguration searchFilterConfiguration,
        DisplayServiceStation originatingServiceStation,
        DisplayPlace originatingPlace,
        int numberOfRequestedResult,
        CallResult? callResult,
        IList<ServiceStation> results,
        NearbyPagePanelVisualState? nearbyPagePanelVisualState)
    {
        Id = id;
        SearchStartTime = searchStartTime;
        SearchEndTime = searchEndTime;
        Trigger = trigger;
        Center = center;
        SearchFilterConfiguration = searchFilterConfiguration;
        OriginatingServiceStation = originatingServiceStation;
        OriginatingPlace = originatingPlace;
        NumberOfRequestedResult = numberOfRequestedResult;
        CallResult = callResult;
        Results = results;
        NearbyPagePanelVisualState = nearbyPagePanelVisualState;
    }

    /// <summary>
    /// Returns a copy with the same Id, start time, trigger, centre and filters, replacing only end
    /// time, call result and results; the results list reference is stored as given, not copied.
    /// </summary>
    public SearchContext WithResults(
        DateTimeOffset searchEndTime,
        CallResult callResult,
        IList<ServiceStation> results)
    {
        return new(Id, SearchStartTime, searchEndTime, Trigger, Center, SearchFilterConfiguration, OriginatingServiceStation, OriginatingPlace, NumberOfRequestedResult, callResult, results, NearbyPagePanelVisualState);
    }

    /// <summary>
    /// Returns a copy that differs only in panel state, so the state can be recorded after results
    /// arrive without losing them.
    /// </summary>
    public SearchContext WithNearbyPagePanelVisualState(NearbyPagePanelVisualState nearbyPagePanelVisualState)
    {
        return new(Id, SearchStartTime, SearchEndTime, Trigger, Center, SearchFilterConfiguration, OriginatingServiceStation, OriginatingPlace, NumberOfRequestedResult, CallResult, Results, nearbyPagePanelVisualState);
    }
}
