/*
 * Reads and changes a customer's fuel cards over HTTP: it lists them, reads one card's balance,
 * PIN and paged transactions, links a card by PAN and unlinks one. Every public method builds its
 * request with GetCardsRequest inside a lambda and hands that lambda to CallWithToken.
 * CallWithToken loads the app configuration and lets CustomerTokenHandler supply the access token
 * and turn the outcome into a CallResult. Responses arrive as DTOs and are converted to model
 * types only when the result is Ok; otherwise the caller gets the CallResult with null.
 */
using MelteZo.Dto;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Xform;
using Flurl;
using Flurl.Http;

namespace MelteZo.Provider;

/// <summary>
/// The customer's fuel cards on the Veltalix API, under /customers/{id}/cards, with the customer's
/// bearer token.
/// </summary>
public class FuelCardProviderApi : FuelCardProvider
{
    #region Constructor

    public FuelCardProviderApi(AppConfigurationProvider configurationProvider,
        MelteZoStore melteZoStore, UtilizerProvider utilizerProvider)
    {
        ConfigurationProvider = configurationProvider;
        MelteZoStore = melteZoStore;
        UtilizerProvider = utilizerProvider;
    }

    #endregion

    #region Property

    private AppConfigurationProvider ConfigurationProvider { get; }
    private MelteZoStore MelteZoStore { get; }
    private UtilizerProvider UtilizerProvider { get; }

    #endregion

    #region Command

    public async Task<(CallResult, IEnumerable<FuelCard>)> GetFuelCards(string customerId)
    {
        // The lambda runs inside CallWithToken, so the request is built only once the
        // configuration and token are known; the DTO comes back as the tuple's second item.
        var (callResult, dtoFuelCards) = await CallWithToken(async (configuration, accessToken) =>
            await GetCardsRequest(configuration, customerId, accessToken)
                .GetJsonAsync<DtoFuelCards>());

        // On any non-Ok result dtoFuelCards is default and is not touched; the null-forgiving
        // operator lets null pass as the non-nullable list. ToList materialises the conversion
        // before returning.
        return callResult == CallResult.Ok
            ? (callResult, dtoFuelCards.data.ToFuelCards().ToList())
            : (callResult, null)!;
    }

    public async Task<(CallResult, FuelCardBalance?)> GetFuelCardBalance(string customerId, string fuelCardId)
    {
        var (callResult, dtoBalanceResult) = await CallWithToken(async (configuration, accessToken) =>
            await GetCardsRequest(configuration, customerId, accessToken, fuelCardId, "balance")
                .GetJsonAsync<DtoFuelCardBalanceResult>());

        return callResult == CallResult.Ok
            ? (callResult, dtoBalanceResult.data.ToFuelCardBalance())
            : (callResult, null);
    }

    /// <summary>
    /// Pages start at 1.
    /// </summary>
    public async Task<(CallResult, IEnumerable<FuelCardTransaction>)> GetFuelCardTransactions(string customerId,
        string fuelCardId, int page, int numberOfTransactions)
    {
        // Page and size go as query parameters: page 2 with 20 transactions gives
        // .../cards/{fuelCardId}/transactions?page=2&size=20.
        var (callResult, dtoTransactions) = await CallWithToken(async (configuration, accessToken) =>
            await GetCardsRequest(configuration, customerId, accessToken, fuelCardId, "transactions")
                .SetQueryParam("page", page)
                .SetQueryParam("size", numberOfTransactions)
                .GetJsonAsync<DtoFuelCardTransactions>());

        return callResult == CallResult.Ok
            ? (callResult, dtoTransactions.data.ToFuelCardTransactions().ToList())
            : (callResult, null)!;
    }

    /// <summary>
    /// NotFound when no card has this PAN, Conflict when the card is already linked.
    /// </summary>
    public async Task<CallResult> SaveFuelCard(string customerId, string pan)
    {
        // The posted body carries only the PAN, and the response body is ignored, so the caller
        // learns only the CallResult.
        var (callResult, _) = await CallWithToken(async (configuration, accessToken) =>
            await GetCardsRequest(configuration, customerId, accessToken)
                .PostJsonAsync(new DtoFuelCardPan(pan)));

        return callResult;
    }

    /// <summary>
    /// NotFound when the card is not linked to the customer.
    /// </summary>
    public async Task<CallResult> DeleteFuelCard(string customerId, string cardId)
    {
        var (callResult, _) = await CallWithToken(async (configuration, accessToken) =>
            await GetCardsRequest(configuration, customerId, accessToken, cardId)
                .DeleteAsync());

        return callResult;
    }

    public async Task<(CallResult, string?)> GetCardPin(string customerId, string fuelCardId)
    {
        var (callResult, dtoCardPin) = await CallWithToken(async (configuration, accessToken) =>
            await GetCardsRequest(configuration, customerId, accessToken, fuelCardId, "pin")
                .GetJsonAsync<DtoCardPin>());

        return callResult == CallResult.Ok
            ? (callResult, dtoCardPin.data.pin)
            : (callResult, null);
    }

    /// <summary>
    /// {root}/customers/{customerId}/cards followed by the given segments.
    /// </summary>
    private static IFlurlRequest GetCardsRequest(AppConfiguration configuration, string customerId,
        string? accessToken, params string[] segments)
    {
        var url = configuration.VeltalixApiRoot
            .AppendPathSegment("customers")
            .AppendPathSegment(customerId)
            .AppendPathSegment("cards");

        // Example: customerId "42" with segments "7" and "pin" gives
        // {root}/customers/42/cards/7/pin; with no segments the URL ends at /cards.
        foreach (var segment in segments)
        {
            url = url.AppendPathSegment(segment);
        }

        // ApiCallTimeoutS is read as seconds and applies to this one request; the token goes out
        // as a bearer Authorization header.
        return url.WithTimeout(TimeSpan.FromSeconds(configuration.ApiCallTimeoutS))
            .WithHeader("Accept", "*/*")
            .WithHeader("Authorization", $"Bearer {accessToken}");
    }

    /// <summary>
    /// The value is default unless the result is Ok.
    /// </summary>
    private async Task<(CallResult, T)> CallWithToken<T>(Func<AppConfiguration, string?, Task<T>> call)
    {
        // The configuration is loaded once per call and captured by the lambda, so the request
        // builder gets it without loading it again.
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await CustomerTokenHandler.CallWithAccessToken(accessToken => call(configuration, accessToken),
            MelteZoStore, ConfigurationProvider, UtilizerProvider);
    }

    #endregion
}
