/*
 * Lists the app's three tabs, each with a fixed integer value starting at zero.
 */
namespace MelteZo.Model
{
    public enum AppTabs
    {
        ServiceStations = 0,
        Cards = 1,
        Settings = 2
    }
}
