/*
 * Adds credentials to outgoing requests. It first validates them: an API key must be one GUID, or
 * two GUIDs joined by '|', and OAuth mode goes through the shared static
 * OAuthAuthenticationManager, which may sign the user in or renew the token. The bearer token is
 * read from OAuthAuthenticationManager.AuthenticationSettings, where sign-in and renewal write it.
 */
using System.Net.Http.Headers;

namespace BeldeVel.DataManagement.Client.Authentication;

public class AuthenticationManager
{
    /// <summary>
    /// A new SimpleAuthenticationSettings starts in OAuth mode, because OAuth is the enum's first
    /// member.
    /// </summary>
    public IAuthenticationSettings AuthenticationSettings { get; } = new SimpleAuthenticationSettings();

    public AuthenticationManager() { }
    
    public AuthenticationManager(eAuthenticationMode authenticationMode, string apiKey)
    {
        AuthenticationSettings.AuthenticationMode = authenticationMode;
        AuthenticationSettings.ApiKey = apiKey;
    }
    
    public AuthenticationManager(IAuthenticationSettings authenticationSettings)
    {
        AuthenticationSettings = authenticationSettings;
    }
    
    /// <summary>
    /// Adds the authorization header to the request.<br/>
    /// Renews access token if needed.
    /// </summary>
    public virtual async Task<bool> PrepareHttpRequest(HttpRequestMessage httpRequestMessage)
    {
        // A failed check adds no header, and the caller gets false.
        if (await CheckApiAuthentication() == false)
            return false;

        switch (AuthenticationSettings.AuthenticationMode)
        {
            case eAuthenticationMode.OAuth:
                httpRequestMessage.Headers.Add("Authorization", $"Bearer {OAuthAuthenticationManager.AuthenticationSettings.AccessToken}");
                break;
            case eAuthenticationMode.ApiKey:
                httpRequestMessage.Headers.Add("ApiKey", AuthenticationSettings.ApiKey);
                break;
        }
        return true;
    }

    public async Task<bool> CheckApiAuthentication()
    {
        if (AuthenticationSettings.AuthenticationMode == eAuthenticationMode.ApiKey)
        {
            // For example, "a|b" checks both "a" and "b" as GUIDs, and "a|b|c" checks only the
            // first two parts.
            var splitKey = AuthenticationSettings.ApiKey.Split('|');
            if (splitKey.Length > 1)
            {
                var currentKey = splitKey[0];
                var previousKey = splitKey[1];
                return Guid.TryParse(currentKey, out _)
                       && Guid.TryParse(previousKey, out _);
            }
            return Guid.TryParse(AuthenticationSettings.ApiKey, out _);
        }
        else
        {
            return await OAuthAuthenticationManager.CheckAuthentication();
        }
    }
}
