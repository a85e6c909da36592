/*
 * Immutable customer session: access and refresh tokens with their expiry times, the customer id
 * and a sticky-session cookie value. Values can only be set through the constructor.
 */
namespace MelteZo.Model;

public readonly struct CustomerCredentials
{
    public string CustomerId { get; }
    public string AccessToken { get; }
    public string RefreshToken { get; }
    public string StickySessionCookie { get; }
    public DateTimeOffset AccessTokenExpiryDate { get; }
    public DateTimeOffset RefreshTokenExpiryDate { get; }

    /// <summary>
    /// The properties have no setters, so Newtonsoft deserializes through this constructor by
    /// matching JSON keys to parameter names.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public CustomerCredentials(
        string customerId,
        string accessToken,
        string refreshToken,
        string stickySessionCookie,
        DateTimeOffset accessTokenExpiryDate,
        DateTimeOffset refreshTokenExpiryDate)
    {
        CustomerId = customerId;
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        StickySessionCookie = stickySessionCookie;
        AccessTokenExpiryDate = accessTokenExpiryDate;
        RefreshTokenExpiryDate = refreshTokenExpiryDate;
    }
}
