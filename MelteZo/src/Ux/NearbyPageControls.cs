/*
 * Lists controls of the nearby page, with None at zero followed by four named controls.
 */
namespace MelteZo.Ux
{
    public enum NearbyPageControls
    {
        None = 0,
        SearchBar = 1,
        Map = 2,
        ServiceStationPanel = 3,
        Directions = 4
    }
}
