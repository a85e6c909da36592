using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Provider;

/// <summary>
/// The fuel types and products the app knows, written in code; the brands are the backend's.
/// </summary>
public class FuelConfigurationProviderHardCoded(FuelBrandProvider fuelBrandProvider) : FuelConfigurationProvider
{
    private static readonly FuelType Gasoline = new("gasoline", "Benzina");
    private static readonly FuelType Diesel = new("diesel", "Diesel");
    private static readonly FuelType Gpl = new("gpl", "GPL");
    private static readonly FuelType Methane = new("methane", "Metano");

    FuelBrandProvider FuelBrandProvider { get; } = fuelBrandProvider;

    public Task<IEnumerable<FuelType>> GetFuelTypes() =>
        Task.FromResult<IEnumerable<FuelType>>([FuelType.WildcardFuelType, Gasoline, Diesel, Gpl, Methane]);

    public Task<IEnumerable<FuelProduct>> GetFuelProducts() =>
        Task.FromResult<IEnumerable<FuelProduct>>(
        [
            new FuelProduct("gasoline", "Benzina", Gasoline),
            new FuelProduct("superGasoline", "Benzina Plus", Gasoline),
            new FuelProduct("diesel", "Diesel", Diesel),
            new FuelProduct("superDiesel", "Diesel Plus", Diesel),
            new FuelProduct("methane", "Metano", Methane),
            new FuelProduct("gpl", "GPL", Gpl)
        ]);

    /// <summary>
    /// The wildcard brand first, then the backend's brands; only the wildcard when the backend
    /// can't be reached.
    /// </summary>
    public async Task<IEnumerable<FuelBrand>> GetFuelBrands()
    {
        var (_, fuelBrands) = await FuelBrandProvider.GetFuelBrands();

        return fuelBrands is null ? [FuelBrand.WildcardFuelBrand] : fuelBrands.Prepend(FuelBrand.WildcardFuelBrand);
    }
}
