using MelteZo.Model;

namespace MelteZo.Xform;

/// <summary>
/// Looks up the fuel products the backend's price keys name (gasoline, superGasoline, diesel,
/// superDiesel, methane, gpl).
/// </summary>
public static class MelteZoFuels
{
    /// <summary>
    /// Throws when the configured products hold no product with that id.
    /// </summary>
    public static FuelProduct GetFuelProductById(string id, IList<FuelProduct> fuelProducts) =>
        fuelProducts.First(p => p.Id == id);
}
