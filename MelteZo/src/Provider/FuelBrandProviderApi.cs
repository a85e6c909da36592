/*
 * Fetches fuel brands from the API's stations/brands endpoint with the client headers and no
 * customer token. It converts the result to FuelBrand models, passing in the local catalog's
 * "Altro" label in upper case. On any failure it returns the mapped CallResult with null brands.
 */
using MelteZo.Dto;
using MelteZo.Model;
using MelteZo.Extension;
using MelteZo.Provider.Core;
using Flurl;
using Flurl.Http;
using MelteZo.Xform;

namespace MelteZo.Provider;

public class FuelBrandProviderApi : FuelBrandProvider
{
    AppConfigurationProvider ConfigurationProvider { get; }
    CatalogProvider CatalogProvider { get; }

    public FuelBrandProviderApi(AppConfigurationProvider configurationProvider, CatalogProvider catalogProvider)
    {
        ConfigurationProvider = configurationProvider;
        CatalogProvider = catalogProvider;
    }

    public async Task<(CallResult, IEnumerable<FuelBrand>?)> GetFuelBrands()
    {
        IEnumerable<FuelBrand>? fuelBrands = null;
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        Url getFuelBrandUrl = configuration.VeltalixApiRoot
            .AppendPathSegment("stations")
            .AppendPathSegment("brands");

        CallResult result;
        try
        {
            DtoFuelBrands dtos = await getFuelBrandUrl
                .WithTimeout(TimeSpan.FromSeconds(configuration.ApiCallTimeoutS))
                .WithHeader("Accept", "*/*")
                .WithHeader("X-Client-Id", CustomerTokenHandler.ClientId)
                .WithHeader("X-Client-Secret", CustomerTokenHandler.ClientSecret)
                .GetJsonAsync<DtoFuelBrands>();

            // The catalog is loaded on every call, and its label is handed to the conversion.
            string labelAltro = (await CatalogProvider.GetLocalCatalog()).GetString("Altro")
                .ToUpper();
            fuelBrands = dtos.ToFuelBrands(labelAltro);

            result = CallResult.Ok;
        }
        catch (Exception exceptionHttpRequest)
        {
            // The status is taken before the error response is read, and fuelBrands stays null.
            result = exceptionHttpRequest.ToCallStatus();

            await exceptionHttpRequest.GetErrorResponse();
        }

        return (result, fuelBrands);
    }
}
