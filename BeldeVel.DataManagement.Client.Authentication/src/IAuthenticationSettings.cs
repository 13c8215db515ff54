/*
 * The store for the authentication mode, API key, tokens and expiry. Sign-in, refresh and sign-out
 * overwrite these properties in place.
 */
using System;

namespace BeldeVel.DataManagement.Client.Authentication;

public interface IAuthenticationSettings
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
    public string? IdentityToken { get; set; }
    public DateTime AccessTokenExpiry { get; set; }
    public eAuthenticationMode AuthenticationMode { get; set; }
    public string? ApiKey { get; set; }
}
