/*
 * Keeps the signed-in customer's tokens usable for calls to the Veltalix API, working from the
 * current credentials held in the store. The expiry checks compare the stored expiry dates with
 * the current time. GetAccessToken returns the stored access token while it is valid. Otherwise it
 * posts the refresh token to the login endpoint and saves the new pair to the store and the
 * utilizer provider, or it signs out when the refresh token has run out. CallWithAccessToken wraps
 * a caller's request in this logic and retries once with a forced renewal when the first failure
 * is a token expiry.
 */
using System.IdentityModel.Tokens.Jwt;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Model;
using MelteZo.Dto;
using Flurl;
using Flurl.Http;
using Microsoft.IdentityModel.Tokens;
using MelteZo.Extension;

namespace MelteZo.Provider;

public static class CustomerTokenHandler
{
    public const string ClientId = "<client-id>";
    public const string ClientSecret = "<client-secret>";

    /// <summary>
    /// Decodes the token without checking its signature and returns its expiry time; ReadJwtToken
    /// throws if the string is not a well-formed JWT.
    /// </summary>
    public static DateTimeOffset GetTokenExpiry(string encodedToken)
    {
        var tokenHandler = new JwtSecurityTokenHandler();
        var token = tokenHandler.ReadJwtToken(encodedToken);
        return token.ValidTo;
    }

    public static bool IsAccessTokenExpired(MelteZoStore store)
    {
        // Starts as expired, so a missing state, profile state or credentials all count as
        // expired.
        bool isAccessTokenExpired = true;
        CustomerCredentials? currentCustomerCredentials = store.State?.ProfileState?.CurrentCustomerCredentials;
        if (currentCustomerCredentials is not null)
        {
            // The comparison is strict, so a token whose expiry equals the current time is still
            // treated as valid.
            isAccessTokenExpired = currentCustomerCredentials.Value.AccessTokenExpiryDate.LocalDateTime < DateTimeOffset.Now.LocalDateTime;
        }
        return isAccessTokenExpired;
    }

    public static bool IsRefreshTokenExpired(MelteZoStore store)
    {
        // Same defaulting and comparison as the access-token check, applied to the refresh token's
        // expiry.
        bool isRefreshTokenExpired = true;
        CustomerCredentials? currentCustomerCredentials = store.State?.ProfileState?.CurrentCustomerCredentials;
        if (currentCustomerCredentials is not null)
        {
            isRefreshTokenExpired = currentCustomerCredentials.Value.RefreshTokenExpiryDate.LocalDateTime < DateTimeOffset.Now.LocalDateTime;
        }
        return isRefreshTokenExpired;
    }

    public static async Task<string?> GetAccessToken(bool mustRecreate, MelteZoStore store, AppConfigurationProvider configurationProvider, UtilizerProvider utilizerProvider)
    {
        string? accessToken = null;
        // Without credentials there is no signed-in customer, so null is returned and no request
        // is made.
        if (store.State?.ProfileState?.CurrentCustomerCredentials is null)
        {
            return accessToken;
        }
        CustomerCredentials currentCustomerCredentials = store.State.ProfileState.CurrentCustomerCredentials.Value;
        bool isAccessTokenExpired = IsAccessTokenExpired(store);
        // A mustRecreate value of true skips the stored token even when it is still valid;
        // CallWithAccessToken uses this for its retry.
        if (!mustRecreate && !isAccessTokenExpired)
        {
            accessToken = currentCustomerCredentials.AccessToken;
            return accessToken;
        }
        else if (IsRefreshTokenExpired(store))
        {
            // A refresh token that has run out cannot be renewed, so the customer is signed out
            // and null is returned.
            await HandleRefreshTokenExpired(store);
            return accessToken;
        }

        DtoRefreshToken dtoRefreshToken = new(currentCustomerCredentials.RefreshToken);
        AppConfiguration configuration = await configurationProvider.GetAppConfiguration();
        Url loginUrl = configuration.VeltalixApiRoot
            .AppendPathSegment("login");

        try
        {
            var result = await loginUrl
                .WithTimeout(TimeSpan.FromSeconds(configuration.ApiCallTimeoutS))
                .WithHeader("Accept", "*/*")
                .WithHeader("X-Client-Id", ClientId)
                .WithHeader("X-Client-Secret", ClientSecret)
                .PostJsonAsync(dtoRefreshToken)
                .ReceiveJson<DtoSigninResult>();

            // Both expiry dates are read from the returned tokens themselves. The new credentials
            // keep the customer id and clear the problem reference.
            accessToken = result.data!.accessToken;
            string refreshToken = result.data!.refreshToken;
            DateTimeOffset accessTokenExpires = GetTokenExpiry(accessToken);
            DateTimeOffset refreshTokenExpires = GetTokenExpiry(refreshToken);
            string? problemReference = null;
            currentCustomerCredentials = new(currentCustomerCredentials.CustomerId, accessToken, refreshToken, problemReference, accessTokenExpires, refreshTokenExpires);
            // The store is updated before the credentials are persisted, so later expiry checks
            // already see the new dates.
            store.Commit<CustomerCredentials>(MelteZoMutations.SetCurrentCustomerCredentials, currentCustomerCredentials);
            await utilizerProvider.SetCustomerCredentials(currentCustomerCredentials);
        }
        catch (Exception ex)
        {
            // The session is ended only when an error response body is present. Any other failure
            // leaves the stored credentials in place, and the method returns whatever accessToken
            // held when the failure happened.
            if (!string.IsNullOrEmpty(await ex.GetErrorResponse()))
            {
                await HandleRefreshTokenExpired(store);
            }
        }

        return accessToken;
    }

    public static async Task HandleRefreshTokenExpired(MelteZoStore store)
    {
        await store.Dispatch<EmptyArgument>(MelteZoActions.Signout);
    }

    /// <summary>
    /// A request to the Veltalix API with the configured timeout and the client's headers.
    /// </summary>
    public static IFlurlRequest GetClientRequest(AppConfiguration configuration, Url url)
    {
        return url.WithTimeout(TimeSpan.FromSeconds(configuration.ApiCallTimeoutS))
            .WithHeader("Accept", "*/*")
            .WithHeader("X-Client-Id", ClientId)
            .WithHeader("X-Client-Secret", ClientSecret);
    }

    /// <summary>
    /// Runs the call with the current access token; when the token is refused, it is renewed once
    /// and the call is tried again. The value is default unless the result is Ok.
    /// </summary>
    public static async Task<(CallResult, T)> CallWithAccessToken<T>(Func<string?, Task<T>> call, MelteZoStore store,
        AppConfigurationProvider configurationProvider, UtilizerProvider utilizerProvider)
    {
        // The first attempt reuses the stored token unless it has expired.
        var accessToken = await GetAccessToken(false, store, configurationProvider, utilizerProvider);

        try
        {
            return (CallResult.Ok, await call(accessToken));
        }
        catch (Exception e1)
        {
            // The error response is awaited, but its content is not used here.
            await e1.GetErrorResponse();

            // Only a token-expiry failure earns a retry; every other failure is mapped straight to
            // its status with a default value.
            if (!e1.IsTokenExpiredExcption())
                return (e1.ToCallStatus(), default)!;

            // The token is renewed by force. If renewal signs the customer out, the call still
            // runs with a null token.
            accessToken = await GetAccessToken(true, store, configurationProvider, utilizerProvider);

            try
            {
                return (CallResult.Ok, await call(accessToken));
            }
            catch (Exception e2)
            {
                await e2.GetErrorResponse();

                // A second failure is reported as it is, with no further retry.
                return (e2.ToCallStatus(), default)!;
            }
        }
    }
}
