/*
 * Groups four enums, each numbered from zero in declared order: the kind of search, the map
 * filter, and what triggered a map update or a search.
 */
namespace MelteZo.Model
{
    public enum SearchType
    {
        Near = 0,
        Cheap = 1,
    }

    public enum MapFilterType
    {
        First = 0,
        Second = 1,
        Distance = 2,
    }

    public enum MapUpdateTrigger
    {
        Bootstrap = 0,
        UserLocation = 1, 
        AddressSearch = 2
    }

    public enum SearchTrigger
    {
        Bootstrap = 0,
        Filter = 1,
        SearchInThisArea = 2,
        PlaceResult = 3,
        ServiceStationResult = 4,
        SingleServiceStationResult = 5
    }
}
