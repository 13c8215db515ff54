/*
 * Handles OAuth sign-in with a token cache. A check signs the user in through the browser when
 * there is no access token, and tries a refresh when the token is within five minutes of expiry,
 * falling back to browser sign-in if the refresh fails. Browser sign-in binds a loopback
 * HttpListener, opens the system browser at the authorization URL, waits up to five minutes for
 * the redirect, then exchanges the response for tokens. Every outcome writes to
 * AuthenticationSettings: it stores the tokens on success and clears them on failure.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using BeldeVel.Core.Logging;
using IdentityModel.OidcClient;

namespace BeldeVel.DataManagement.Client.Authentication;

public class OAuthAuthenticationManagerV2
{
    /// <summary>
    /// Used as the OIDC Authority for sign-in, refresh and sign-out.
    /// </summary>
    public  string AuthHost { get; set; } = "https://auth.vendor.example/";

    /// <summary>
    /// Passed as PostLogoutRedirectUri during sign-out only.
    /// </summary>
    public  string LogoutUrl { get; set; } = "https://vendor.example/signout-callback-oidc";

    public  string ClientSecret { get; set; } = "CLIENT_SECRET_PLACEHOLDER";
        
    /// <summary>
    /// All token reads and writes go through this object, so replacing it switches which store the
    /// tokens land in.
    /// </summary>
    public  IAuthenticationSettings AuthenticationSettings { get; set; } = new SimpleAuthenticationSettings();
    /// <summary>
    /// Serializes port scanning within this instance only.
    /// </summary>
    private readonly Lock _lockObject = new();

    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    /// <summary>
    /// When null, no waiting window is shown during browser sign-in; only derived classes can
    /// assign it.
    /// </summary>
    protected IAuthenticationWaitingWindowService? _authenticationWaitingWindowService;

    protected static OAuthAuthenticationManagerV2? _instance;
    /// <summary>
    /// Created on first access. Because _instance is protected, a derived class can assign it
    /// before first use, and every static facade call then reaches that object.
    /// </summary>
    public static OAuthAuthenticationManagerV2 Instance
    {
        get
        {
            if (_instance == null) _instance = new OAuthAuthenticationManagerV2();
            return _instance;
        }
    }

    /// <summary>
    /// Checks if the access token has expired
    /// </summary>
    /// <remarks>Do not use this method for checking if a valid access token exists!</remarks>
    /// <returns>true if access token expired, otherwise false</returns>
    public bool HasAccessTokenExpired()
    {
        // Example: expiry 12:00 and now 11:56 gives 12:01 > 12:00, so this returns true. After the
        // settings are cleared, the expiry is DateTime.MinValue, which always counts as expired.
        return DateTime.Now.AddMinutes(5) > AuthenticationSettings.AccessTokenExpiry;
    }

    /// <summary>
    /// Checks authentication
    /// </summary>
    /// <remarks>
    /// Gets the current synchronization context!
    /// </remarks>
    /// <returns>true on authentication success, otherwise false</returns>
    public virtual async Task<bool> CheckAuthentication()
    {
        return await CheckAuthentication(SynchronizationContext.Current).ConfigureAwait(false);
    }

    /// <summary>
    /// Checks authentication
    /// </summary>
    /// <param name="sc">Property is used for opening waiting and authentication dialogs</param>
    /// <returns>true on authentication success, otherwise false</returns>
    protected async Task<bool> CheckAuthentication(SynchronizationContext? sc)
    {
        // With no token there is nothing to refresh, so sign-in goes straight to the browser.
        if (string.IsNullOrEmpty(AuthenticationSettings.AccessToken))
        {
            _logger.DebugExt("{31E97533-F8FD-4136-9253-C31AB54BBA95}", "No access token defined");
            return await LoginWithOAuth(sc).ConfigureAwait(false);
        }
            
        if (HasAccessTokenExpired())
        {
            _logger.DebugExt("{E898EB4C-2519-48AC-8502-B7AF67DBA1DC}", "Access token expired");
            // A failed refresh has already cleared all tokens, so the browser sign-in below starts
            // from an empty state.
            var refreshResult = await RefreshAccessToken().ConfigureAwait(false);
            if (!refreshResult)
            {
                _logger.DebugExt("{E67ED714-AE10-44BD-8BE5-5B3A20D95300}", "Refreshing access token failed");
                return await LoginWithOAuth(sc).ConfigureAwait(false);
            }
        }

        return true;
    }

    private async Task<bool> LoginWithOAuth(SynchronizationContext? sc)
    {
        _logger.DebugExt("{9369186A-A82E-4B0E-B4A9-018660557F6F}", "Starting LoginWithOAuth");
            
        // The port has to be known first, because it is part of the redirect URI registered in the
        // options below.
        if (TryBindListenerOnFreePort(out var httpListener, out var port) == false)
        {
            _logger.ErrorExt("{4C7499E1-2F4B-4713-A0C1-65CFC915ABB7}", "Failed to bind to free port");
            return false;
        }
            
        var redirectUri = $"http://127.0.0.1:{port}";
        // The offline_access scope asks for the refresh token that RefreshAccessToken relies on
        // later.
        var options = new OidcClientOptions
        {
            Authority = AuthHost,
            ClientId = "CLIENT_ID_PLACEHOLDER",
            ClientSecret = ClientSecret,
            RedirectUri = redirectUri,
            Scope = "openid profile offline_access hh_scope",
        };

        // Handed to the waiting window so the user can cancel the wait. It is also cancelled and
        // disposed in finally on every path.
        var cts = new CancellationTokenSource();
        object? waitingWindow = null;
        
        try
        {
            var client = new OidcClient(options);
            // The returned state holds the StartUrl and the values that ProcessResponseAsync needs
            // to validate the redirect, so the same object must be passed back.
            var state = await client.PrepareLoginAsync(cancellationToken:cts.Token).ConfigureAwait(false);
            
            var promptAccepted = true;
            // Send runs the prompt synchronously on the caller's context. With no context, both
            // the prompt and the waiting window are skipped, and promptAccepted stays true.
            sc?.Send(_ => promptAccepted = PromptUserForAuthentication(), null);
            if (!promptAccepted)
            {
                _logger.DebugExt("{2995B866-8307-4872-86D6-7745152DE8D3}", "User canceled authentication");
                return false;
            }

            if (_authenticationWaitingWindowService != null)
            {
                sc?.Send(_ => waitingWindow = _authenticationWaitingWindowService.Show(cts), null);    
            }

            // Opens the authorization URL in the default browser through the shell.
            OpenInBrowser(state.StartUrl);

            HttpListenerContext? context = null;
            try
            {
                // The token on Task.Run only affects starting the task. The WaitAsync timeout and
                // token end the wait, and the listener is then aborted so that the pending
                // GetContextAsync fails and returns null.
                await Task.Run(async () =>
                {
                    try
                    {
                        context = await httpListener.GetContextAsync().ConfigureAwait(false);
                        return context;
                    }
                    catch (ObjectDisposedException)
                    {
                        return null;
                    }
                    catch (HttpListenerException)
                    {
                        return null;
                    }
                }, cts.Token)
                .WaitAsync(TimeSpan.FromMinutes(5), cts.Token)
                .ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                // A five-minute timeout gives up on the sign-in and clears all stored tokens.
                httpListener.Abort();
                ClearApiAuthenticationSettings();
                _logger.DebugExt("{D39BF6EF-1546-45AB-9912-D9D5BB597045}", "Refreshing token took too long");
                return false;
            }
            catch (TaskCanceledException)
            {
                // Reached when the waiting window cancels the token source.
                httpListener.Abort();
                ClearApiAuthenticationSettings();
                return false;
            }
            
            // Null means GetContextAsync threw ObjectDisposedException or HttpListenerException
            // inside the task.
            if(context == null)
            {
                httpListener.Abort();
                ClearApiAuthenticationSettings();
                _logger.ErrorExt("{611382AB-F49D-476A-B984-E84748FED98C}", "HTTP listener context was null");
                return false;
            }

            // RawUrl is the path plus the query string of the redirect, which carries the
            // authorization response parameters.
            var rawUrl = context.Request.RawUrl;
            var response = context.Response;
            // Validates the response against state and exchanges the code for tokens.
            var result = await client.ProcessResponseAsync(rawUrl!, state, cancellationToken: cts.Token).ConfigureAwait(false);
            // The page is written after the token exchange, so the browser page reflects the
            // exchange's result.
            var buffer = Encoding.UTF8.GetBytes(result.IsError
                ? "<!DOCTYPE html><html><head><meta charset='utf-8'><title>Authentication Failed</title></head><body>Authentication failed. You can now close this window and return to Data Management.</body></html>"
                : GetSuccessHtml());
            response.ContentLength64 = buffer.Length;
            response.ContentType = "text/html";
            response.StatusCode = 200;
            var responseOutput = response.OutputStream;
            await responseOutput.WriteAsync(buffer.AsMemory(0, buffer.Length), cts.Token).ConfigureAwait(false);
            responseOutput.Close();
            if (result.IsError)
            {
                ClearApiAuthenticationSettings();
                _logger.DebugExt("{ABDFF48F-E7D2-46FF-9BB1-F2C53607DEA1}", "Login failed: " + result.Error + " " + result.ErrorDescription);
                return false;
            }
            AuthenticationSettings.AccessToken = result.AccessToken;
            // Stored so that HasAccessTokenExpired can decide later whether a refresh is needed.
            AuthenticationSettings.AccessTokenExpiry = result.AccessTokenExpiration.DateTime;
            AuthenticationSettings.IdentityToken = result.IdentityToken;
            AuthenticationSettings.RefreshToken = result.RefreshToken;
            _logger.DebugExt("{7E1DD394-08CD-4BCA-A5A0-D6F6EE30A700}", $"Login successful: {result.AccessTokenExpiration.DateTime}");
            return true;
        }
        catch(OperationCanceledException)
        {
            // Unlike the other failure paths, this one leaves the stored tokens in place.
            _logger.DebugExt("{19B1B4D4-1ED2-4B47-8EFF-0D3268D3AB4D}", "Authentication cancelled by user");
            return false;
        }
        catch (Exception ex)
        {
            ClearApiAuthenticationSettings();
            _logger.Error(ex, "{E50F7EB9-0BB2-46A4-B046-ED4E9EAF0DE0}", "Error logging in.");
            return false;
        }
        finally
        {
            // Runs on every exit, including the early return after the prompt is declined, so the
            // port is always released and the window closed.
            httpListener.Close();
            if (_authenticationWaitingWindowService != null)
            {
                sc?.Send(_ => _authenticationWaitingWindowService.Close(waitingWindow!), null);
            }
            await cts.CancelAsync().ConfigureAwait(false);
            cts.Dispose();
        }
    }

    /// <summary>
    /// Override to ask the user first. Returning false ends sign-in before the browser opens.
    /// </summary>
    protected virtual bool PromptUserForAuthentication()
    {
        return true;
    }
    
    /// <summary>
    /// Override to change the page shown in the browser after the redirect.
    /// </summary>
    protected virtual string GetSuccessHtml()
    {
        return """
               <!DOCTYPE html>
               <html>
               <head>
                   <meta charset='utf-8'>
                   <title>Authentication Successful</title>
                   <style>
                       body { font-family: Arial, sans-serif; text-align: center; padding: 50px; }
                       .success { color: #4CAF50; font-size: 24px; margin-bottom: 20px; }
                       .message { color: #666; font-size: 16px; }
                   </style>
               </head>
               <body>
                   <div class='success'>✓ Authentication Successful</div>
                   <div class='message'>You can now close this window and return to Data Management.</div>
               </body>
               </html>
               """;
    }
        
    /// <summary>
    /// Refresh needs no redirect URI. On success the returned refresh token replaces the stored
    /// one, and any error clears every token.
    /// </summary>
    protected virtual async Task<bool> RefreshAccessToken()
    {
        var options = new OidcClientOptions
        {
            Authority = AuthHost,
            ClientId = "CLIENT_ID_PLACEHOLDER",
            ClientSecret = ClientSecret,
            Scope = "openid profile offline_access",
        };

        try
        {
            var client = new OidcClient(options);
            var result = await client.RefreshTokenAsync(AuthenticationSettings.RefreshToken).ConfigureAwait(false);
            if (result.IsError)
            {
                ClearApiAuthenticationSettings();
                _logger.DebugExt("{9CF064BD-E1E0-4A3F-BCE5-62125A6F0CDD}", "Refreshing token failed: " + result.Error + " " + result.ErrorDescription);
                return false;
            }
            AuthenticationSettings.AccessToken = result.AccessToken;
            AuthenticationSettings.AccessTokenExpiry = result.AccessTokenExpiration.DateTime;
            AuthenticationSettings.IdentityToken = result.IdentityToken;
            AuthenticationSettings.RefreshToken = result.RefreshToken;
            _logger.DebugExt("{E71B0FF7-48B4-4287-B5D5-5B2CD3092F1A}", $"Refresh access token successful: {result.AccessTokenExpiration.DateTime}");
            return true;
        }
        catch (Exception ex)
        {
            ClearApiAuthenticationSettings();
            _logger.Error(ex, "{895E8E6C-7E77-40ED-A2CB-2FE31D948B27}", "Error refreshing access token.");
            return false;
        }
    }

    /// <summary>
    /// Builds the end-session URL and opens it in the browser. Local tokens are cleared only if the
    /// URL was built and the browser launched; on an exception they stay and the error is only
    /// logged.
    /// </summary>
    public async Task Logout()
    {
        var options = new OidcClientOptions
        {
            Authority = AuthHost,
            ClientId = "CLIENT_ID_PLACEHOLDER",
            ClientSecret = ClientSecret,
            Scope = "openid profile offline_access",
            PostLogoutRedirectUri = LogoutUrl,
        };

        try
        {
            var client = new OidcClient(options);
            var logoutUrl = await client.PrepareLogoutAsync(new LogoutRequest()).ConfigureAwait(false);
            OpenInBrowser(logoutUrl);
            ClearApiAuthenticationSettings();
        }
        catch (Exception ex)
        {
            _logger.Error(ex,"{DA1F2FEC-F547-4699-9EF6-F5F78CE6E57E}", "Error logging out.");
        }
    }

    /// <summary>
    /// Opens the URL through the shell. Mono on Linux finds xdg-open for a URL but does not start it,
    /// so there xdg-open is started directly.
    /// </summary>
    private static void OpenInBrowser(string url)
    {
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
        catch (System.ComponentModel.Win32Exception) when (Environment.OSVersion.Platform == PlatformID.Unix)
        {
            Process.Start(new ProcessStartInfo("xdg-open", $"\"{url}\"") { UseShellExecute = false });
        }
    }

    /// <summary>
    /// Setting the expiry to DateTime.MinValue makes HasAccessTokenExpired return true until the
    /// next sign-in.
    /// </summary>
    private void ClearApiAuthenticationSettings()
    {
        AuthenticationSettings.AccessToken = null;
        AuthenticationSettings.AccessTokenExpiry = DateTime.MinValue;
        AuthenticationSettings.IdentityToken = null;
        AuthenticationSettings.RefreshToken = null;
    }

    /// <summary>
    /// Tries ports from 49215 up to 65534 and returns the first listener that starts, already
    /// running; the caller must close it. For example, if 49215 is taken, its Start exception is
    /// swallowed and 49216 is tried.
    /// </summary>
    private bool TryBindListenerOnFreePort(out HttpListener httpListener, out int port)
    {
        using(_lockObject.EnterScope())
        {
            for (port = 49215; port < IPEndPoint.MaxPort; port++)
            {
                httpListener = new HttpListener();
                httpListener.Prefixes.Add($"http://127.0.0.1:{port}/");
                try
                {
                    httpListener.Start();
                    return true;
                }
                catch
                {
                    // ignored
                }
            }

            port = 0;
            httpListener = null!;
            return false;
        }
    }
}
