/*
 * Static entry points that forward every property and call to the single
 * OAuthAuthenticationManagerV2.Instance. Static callers such as AuthenticationManager therefore
 * share one set of tokens, hosts and settings with any code that uses the instance directly.
 */
using BeldeVel.Core.Logging;
#pragma warning disable IDE1006
namespace BeldeVel.DataManagement.Client.Authentication;

public static class OAuthAuthenticationManager
{
    public static string AuthHost
    {
        get => OAuthAuthenticationManagerV2.Instance.AuthHost;
        set => OAuthAuthenticationManagerV2.Instance.AuthHost = value;
    }

    public static string LogoutUrl
    {
        get => OAuthAuthenticationManagerV2.Instance.LogoutUrl;
        set => OAuthAuthenticationManagerV2.Instance.LogoutUrl = value;
    }

    public static string ClientSecret
    {
        get => OAuthAuthenticationManagerV2.Instance.ClientSecret;
        set => OAuthAuthenticationManagerV2.Instance.ClientSecret = value;
    }

    public static IAuthenticationSettings AuthenticationSettings
    {
        get => OAuthAuthenticationManagerV2.Instance.AuthenticationSettings;
        set => OAuthAuthenticationManagerV2.Instance.AuthenticationSettings = value;
    }

    public static bool HasAccessTokenExpired()
    {
        return OAuthAuthenticationManagerV2.Instance.HasAccessTokenExpired();
    }
    
    /// <summary>
    /// Checks authentication
    /// </summary>
    /// <returns>true on authentication success, otherwise false</returns>
    public static async Task<bool> CheckAuthentication()
    {
        // The instance overload reads SynchronizationContext.Current before its first await. That
        // happens synchronously inside this call, so sign-in dialogs still use the caller's
        // context.
        return await OAuthAuthenticationManagerV2.Instance.CheckAuthentication().ConfigureAwait(false);
    }

    public static async Task Logout()
    {
        await OAuthAuthenticationManagerV2.Instance.Logout().ConfigureAwait(false);
    }
}
