/*
 * The program's one authentication settings object. Creating it makes it the store that
 * OAuthAuthenticationManager signs in, refreshes and signs out into, so an AuthenticationManager
 * given this same object sends the token that sign-in stored.
 */
namespace BeldeVel.DataManagement.Client.Authentication;

public class ApiAuthenticationSettings : SimpleAuthenticationSettings
{
    public static ApiAuthenticationSettings Instance { get; } = new();

    static ApiAuthenticationSettings()
    {
        OAuthAuthenticationManager.AuthenticationSettings = Instance;
    }
}
