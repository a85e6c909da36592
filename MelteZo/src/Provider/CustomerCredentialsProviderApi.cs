/*
 * Wraps every customer account operation on the backend as one HTTP call, built with Flurl from
 * VeltalixApiRoot, and returns a CallResult instead of throwing. Each method first reads the app
 * configuration, then builds its URL by appending path segments. Calls that need no sign-in go
 * through SendWithClientHeaders. Calls on an existing account go through SendWithToken, which
 * hands request building to CustomerTokenHandler so it can supply the bearer token and retry.
 * Every failure becomes a CallResult through ToCallStatus after GetErrorResponse is awaited, so
 * callers see a status and, on success only, the parsed data.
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
/// The customer account on the Veltalix API: sign-in, sign-up, password recovery, change of email
/// and password, sign-out and deletion. Every call sends the client headers; calls on a customer id
/// and the sign-out also send the customer's bearer token.
/// </summary>
public class CustomerCredentialsProviderApi : CustomerCredentialsProvider
{
    #region Constructor

    public CustomerCredentialsProviderApi(AppConfigurationProvider configurationProvider,
        MelteZoStore melteZoStore, UtilizerProvider utilizerProvider)
    {
        // These three dependencies are passed on to CustomerTokenHandler whenever an access token
        // has to be read or renewed.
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

    /// <summary>
    /// The password grant of POST /login; the expiry dates are read from the tokens themselves, as
    /// the refresh does.
    /// </summary>
    public async Task<(CallResult, Customer?, CustomerCredentials?)> GetAuthenticatedUser(string email, string password)
    {
        // The configuration is read at the start of every call rather than kept in a field.
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        try
        {
            // Flurl throws for a non-success status, so a refused sign-in, a network failure and
            // an unreadable response all end in the catch block.
            var result = await CustomerTokenHandler.GetClientRequest(configuration,
                    configuration.VeltalixApiRoot.AppendPathSegment("login"))
                .PostJsonAsync(new DtoCustomerCredentials(email, password))
                .ReceiveJson<DtoSigninResult>();

            var customer = result.data.ToCustomer();
            // The credentials are keyed by the id of the customer just parsed, so the two returned
            // values always describe the same account.
            var customerCredentials = new CustomerCredentials(customer.Id,
                result.data.accessToken,
                result.data.refreshToken,
                null,
                CustomerTokenHandler.GetTokenExpiry(result.data.accessToken),
                CustomerTokenHandler.GetTokenExpiry(result.data.refreshToken));

            return (CallResult.Ok, customer, customerCredentials);
        }
        catch (Exception e)
        {
            var callResult = e.ToCallStatus();
            // The error response is awaited but its result is dropped. Only the status from
            // ToCallStatus reaches the caller, together with null data.
            await e.GetErrorResponse();

            return (callResult, null, null);
        }
    }

    /// <summary>
    /// Opted-in agreements are sent as consents with value true, opted-out ones with value false.
    /// </summary>
    public async Task<(CallResult, Customer?)> SignupCustomer(string email, string password, string firstName,
        string lastName, IEnumerable<int> optedInAgreementIds, IEnumerable<int> optedOutAgreementIds)
    {
        // Opted-in ids come first, then opted-out ones: in [1, 2] and out [3] give the consents 1
        // true, 2 true, 3 false. An id in both lists is sent twice, once with each value.
        var consents = optedInAgreementIds.ToDtoAgreements(true)
            .Concat(optedOutAgreementIds.ToDtoAgreements(false))
            .ToArray();
        var dtoSignupCustomer = new DtoSignupCustomer(firstName, lastName, email, password, consents);

        var configuration = await ConfigurationProvider.GetAppConfiguration();

        try
        {
            var dtoMappUser = await CustomerTokenHandler.GetClientRequest(configuration, configuration.VeltalixApiRoot
                    .AppendPathSegment("customers"))
                .PostJsonAsync(dtoSignupCustomer)
                .ReceiveJson<DtoMappUser>();

            // Only the id and email come from the response; the names are the ones just sent. The
            // short constructor leaves the card, biometric and preference fields empty or false.
            // The id is converted with ToString, whatever type it has in the DTO.
            var customer = new Customer(dtoMappUser.id.ToString(), dtoMappUser.email, firstName, lastName);

            return (CallResult.Ok, customer);
        }
        catch (Exception e)
        {
            var callResult = e.ToCallStatus();
            await e.GetErrorResponse();

            return (callResult, null);
        }
    }

    public async Task<CallResult> ConfirmSignupCustomerEmail(string email, string securityCode)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await SendWithClientHeaders(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("customers")
                .AppendPathSegment(email)
                .AppendPathSegment("confirmation"),
            HttpMethod.Post, new DtoOtp(securityCode));
    }

    /// <summary>
    /// The recovery calls share the password/recovery path. This POST carries only the email; the
    /// confirmation POST appends {email}/confirmation and sends the code; SaveNewPassword PUTs to
    /// password/recovery/{email} with the new password and the code together. All three use client
    /// headers only, with no bearer token.
    /// </summary>
    public async Task<CallResult> RequestPasswordRecovery(string email)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await SendWithClientHeaders(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("password")
                .AppendPathSegment("recovery"),
            HttpMethod.Post, new DtoEmail(email));
    }

    public async Task<CallResult> ConfirmRecoverPasswordCustomerEmail(string email, string securityCode)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await SendWithClientHeaders(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("password")
                .AppendPathSegment("recovery")
                .AppendPathSegment(email)
                .AppendPathSegment("confirmation"),
            HttpMethod.Post, new DtoOtp(securityCode));
    }

    /// <summary>
    /// The security code is sent again in the body beside the new password, so the caller has to
    /// keep it after the confirmation step.
    /// </summary>
    public async Task<CallResult> SaveNewPassword(string email, string password, string securityCode)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await SendWithClientHeaders(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("password")
                .AppendPathSegment("recovery")
                .AppendPathSegment(email),
            HttpMethod.Put, new DtoPasswordRecovery(password, securityCode));
    }

    /// <summary>
    /// Sends again the code still pending for the account that has this email, as its current or
    /// its new address.
    /// </summary>
    public async Task<CallResult> ResendSecurityCode(string email)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        // Uses client headers only, so it needs no signed-in session.
        return await SendWithClientHeaders(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("otp"),
            HttpMethod.Post, new DtoEmail(email));
    }

    /// <summary>
    /// The server sends a 6-digit code to the new address; the change is made by ConfirmChangeEmail.
    /// </summary>
    public async Task<CallResult> ChangeEmail(string customerId, string newEmail)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        // Account calls put the customer id in the path, here as root/customers/{id}/email, and go
        // through SendWithToken.
        return await SendWithToken(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("customers")
                .AppendPathSegment(customerId)
                .AppendPathSegment("email"),
            HttpMethod.Put, new DtoEmail(newEmail));
    }

    public async Task<CallResult> ConfirmChangeEmail(string customerId, string securityCode)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await SendWithToken(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("customers")
                .AppendPathSegment(customerId)
                .AppendPathSegment("email")
                .AppendPathSegment("confirmation"),
            HttpMethod.Post, new DtoOtp(securityCode));
    }

    /// <summary>
    /// A wrong current password is answered Unauthorized.
    /// </summary>
    public async Task<CallResult> ChangePassword(string customerId, string oldPassword, string newPassword)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        return await SendWithToken(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("customers")
                .AppendPathSegment(customerId)
                .AppendPathSegment("password"),
            HttpMethod.Put, new DtoPasswordChange(oldPassword, newPassword));
    }

    /// <summary>
    /// The body carries the email and the access token of the session being closed.
    /// </summary>
    public async Task<CallResult> Signout(string email)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();
        var logoutUrl = configuration.VeltalixApiRoot.AppendPathSegment("logout");

        // The token is read before the request is built and is sent both in the Authorization
        // header and in the body.
        var accessToken = await
            CustomerTokenHandler.GetAccessToken(false, MelteZoStore, ConfigurationProvider, UtilizerProvider);

        try
        {
            // Sign-out calls Flurl directly rather than going through SendWithToken, so a refused
            // token is not renewed and the call is not retried.
            await GetTokenRequest(configuration, logoutUrl, accessToken)
                .PostJsonAsync(new DtoSignout(email, accessToken));

            return CallResult.Ok;
        }
        catch (Exception e)
        {
            var callResult = e.ToCallStatus();
            await e.GetErrorResponse();

            return callResult;
        }
    }

    public async Task<CallResult> DeleteProfile(string customerId)
    {
        var configuration = await ConfigurationProvider.GetAppConfiguration();

        // With a null body, Send issues the DELETE without content.
        return await SendWithToken(configuration, configuration.VeltalixApiRoot
                .AppendPathSegment("customers")
                .AppendPathSegment(customerId),
            HttpMethod.Delete, null);
    }

    /// <summary>
    /// Adds the bearer header on top of the client request, so both kinds of header travel
    /// together.
    /// </summary>
    private static IFlurlRequest GetTokenRequest(AppConfiguration configuration, Url url, string? accessToken)
    {
        return CustomerTokenHandler.GetClientRequest(configuration, url)
            .WithHeader("Authorization", $"Bearer {accessToken}");
    }

    /// <summary>
    /// A body of null sends the request without content.
    /// </summary>
    private static async Task<CallResult> SendWithClientHeaders(AppConfiguration configuration, Url url,
        HttpMethod method, object? body)
    {
        // Any exception from building or sending the request is turned into a CallResult here.
        // Success is reported as soon as Flurl returns without throwing, and the response content
        // is never read.
        try
        {
            await Send(CustomerTokenHandler.GetClientRequest(configuration, url), method, body);

            return CallResult.Ok;
        }
        catch (Exception e)
        {
            var callResult = e.ToCallStatus();
            await e.GetErrorResponse();

            return callResult;
        }
    }

    /// <summary>
    /// When the bearer token is refused, it is renewed once and the call is tried again.
    /// </summary>
    private async Task<CallResult> SendWithToken(AppConfiguration configuration, Url url, HttpMethod method,
        object? body)
    {
        // The lambda builds a new request for each token it receives, so a retry carries the
        // renewed token rather than the refused one. The second tuple value is discarded.
        var (callResult, _) = await CustomerTokenHandler.CallWithAccessToken(
            accessToken => Send(GetTokenRequest(configuration, url, accessToken), method, body),
            MelteZoStore, ConfigurationProvider, UtilizerProvider);

        return callResult;
    }

    private static Task<IFlurlResponse> Send(IFlurlRequest request, HttpMethod method, object? body)
    {
        // A null body uses SendAsync with no content, and any other body is serialised to JSON by
        // SendJsonAsync.
        return body is null
            ? request.SendAsync(method)
            : request.SendJsonAsync(method, body);
    }

    #endregion
}
