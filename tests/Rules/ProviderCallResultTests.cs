/*
 * Fakes Flurl HTTP responses to check the CallResult FuelBrandProviderApi.GetFuelBrands returns.
 * Each error status and each transport failure is mapped, and no brand list is returned in those
 * cases.
 */
using System.Net.Http;
using Flurl.Http.Testing;
using MelteZo.Model;
using MelteZo.Provider;
using MelteZo.Provider.Core;
using NGettext;
using Xunit;

namespace MelteZo.Tests.Rules;

/// <summary>
/// How a failed backend call reaches the screens: FuelBrandProviderApi maps each failure to the
/// CallResult the screens act on.
/// </summary>
public class ProviderCallResultTests
{
    /// <summary>
    /// Supplies an empty NGettext catalog, so the API can be built without translation files.
    /// </summary>
    private sealed class ItalianCatalog : CatalogProvider
    {
        public Task<ICatalog> GetLocalCatalog() => Task.FromResult<ICatalog>(new Catalog());
    }

    /// <summary>
    /// Each call builds a fresh API with the hard-coded configuration, so no state carries between
    /// calls.
    /// </summary>
    private static Task<(CallResult, IEnumerable<FuelBrand>?)> GetFuelBrands() =>
        new FuelBrandProviderApi(new AppConfigurationProviderHardCoded(), new ItalianCatalog()).GetFuelBrands();

    [Theory]
    [InlineData(400, CallResult.BadRequest)]
    [InlineData(401, CallResult.INVALID_CREDENTIALS)]
    [InlineData(404, CallResult.CardNotFound)]
    [InlineData(409, CallResult.EMAIL_ALREADY_USED)]
    [InlineData(500, CallResult.ERROR)]
    [InlineData(503, CallResult.NOT_REACHABLE)]
    public async Task AnHttpErrorStatusGivesItsResult(int status, CallResult expected)
    {
        // While the HttpTest is in scope, Flurl calls get its faked responses instead of reaching
        // the network.
        using var http = new HttpTest();
        // Every case returns the same KO body with no messages, so only the status code decides
        // the result.
        http.RespondWith("{\"meta\":{\"messages\":[],\"status\":\"KO\"}}", status);

        var (result, brands) = await GetFuelBrands();

        Assert.Equal(expected, result);
        Assert.Null(brands);
    }

    [Fact]
    public async Task NoAnswerGivesNoConnectionAndATimeoutAnUnreachableServer()
    {
        using var http = new HttpTest();
        // A request exception with no response maps to NO_NETWORK.
        http.SimulateException(new HttpRequestException("network is unreachable"));
        Assert.Equal(CallResult.NO_NETWORK, (await GetFuelBrands()).Item1);

        // A timeout maps to ServerNotReachable, a different result from NO_NETWORK.
        http.SimulateTimeout();
        Assert.Equal(CallResult.ServerNotReachable, (await GetFuelBrands()).Item1);
    }
}
