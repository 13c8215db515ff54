/*
 * A plain in-memory settings holder. A new instance has no tokens, a DateTime.MinValue expiry and
 * OAuth mode.
 */
namespace BeldeVel.DataManagement.Client.Authentication;

public class SimpleAuthenticationSettings : IAuthenticationSettings
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
    public string? IdentityToken { get; set; }
    public DateTime AccessTokenExpiry { get; set; }
    public eAuthenticationMode AuthenticationMode { get; set; }
    public string? ApiKey { get; set; }
}
