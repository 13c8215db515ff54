/*
 * Runs the OAuth sign-in flow against a local sign-in server process started once per test class
 * by a fixture. An xdg-open shell script placed first on PATH appends each URL the client opens in
 * a browser to a log file. Each test's constructor points the static host, logout URL and secret
 * of OAuthAuthenticationManager at that server and clears the shared token settings, so every test
 * starts signed out. Tests then call CheckApiAuthentication or PrepareHttpRequest and inspect the
 * settings and the log of opened URLs. Because the statics and PATH are process-wide, the class is
 * placed in the Sign-in collection, so xUnit does not run it in parallel with other tests in that
 * collection.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.Tests.Core;
using Xunit;

namespace BeldeVel.Tests.Auth;

/// <summary>
/// Starts the sign-in stand-in (stubs/SignInServer) on a free 127.0.0.1 port, as the sign-in server
/// of an API host on the port below it, and puts first on PATH an xdg-open that logs each URL and,
/// unless ManualBrowser is set, hands it to the stand-in xdg-open of stubs/ (which follows it).
/// </summary>
public sealed class SignInServerFixture : IDisposable
{
    /// <summary>
    /// PATH as it was before the fixture changed it, restored in Dispose.
    /// </summary>
    private readonly string _path = Environment.GetEnvironmentVariable("PATH");
    /// <summary>
    /// A fresh GUID per fixture instance keeps the opened log and the manual marker apart from
    /// other runs.
    /// </summary>
    private readonly string _openerDirectory = Path.Combine(Path.GetTempPath(), "oauth-tests-" + Guid.NewGuid().ToString("N"));
    private readonly Process _server;

    public string ApiHost { get; }

    public SignInServerFixture()
    {
        var root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the build output until it reaches the folder that holds the solution file,
        // so the stubs folder can be found.
        while (!File.Exists(Path.Combine(root, "BeldeVel.slnx")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        // Picks the most recently written SignInServer.dll under any build output folder, so an
        // older build of another configuration is not used.
        var dll = Directory.GetFiles(Path.Combine(root, "stubs/SignInServer/bin"), "SignInServer.dll", SearchOption.AllDirectories)
            .OrderBy(File.GetLastWriteTimeUtc).Last();

        var port = SocketTests.FreePort();
        // Only the sign-in port is ever listened on; the API host URL is used to derive the auth
        // settings and as a request target that is never sent.
        ApiHost = $"http://127.0.0.1:{port - 1}";

        Directory.CreateDirectory(_openerDirectory);
        var opener = Path.Combine(_openerDirectory, "xdg-open");
        // The carriage returns are removed so the shebang and each line stay valid for /bin/sh
        // when the source file has CRLF line endings.
        File.WriteAllText(opener, $"""
            #!/bin/sh
            echo "$1" >> "{_openerDirectory}/opened"
            [ -e "{_openerDirectory}/manual" ] || exec "{root}/stubs/xdg-open" "$1"
            """.Replace("\r", ""));
        // The script needs the execute bit to be run as a command found on PATH.
        Process.Start("chmod", $"+x \"{opener}\"").WaitForExit();
        // Prepending the folder makes this xdg-open win over any system one; the ':' separator
        // assumes a Unix PATH.
        Environment.SetEnvironmentVariable("PATH", _openerDirectory + ":" + _path);

        _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port}") { UseShellExecute = false, RedirectStandardOutput = true });
        // Output is redirected and drained with an empty handler, so the child never blocks on a
        // full pipe.
        _server.OutputDataReceived += (_, _) => { };
        _server.BeginOutputReadLine();
        using var http = new HttpClient();
        var ready = Stopwatch.StartNew();
        // Polls the discovery document every 100 ms until the server answers; after 30 s it cleans
        // up and rethrows the last failure from Wait.
        while (true)
        {
            try
            {
                http.GetStringAsync($"http://127.0.0.1:{port}/.well-known/openid-configuration").Wait();
                break;
            }
            catch (AggregateException)
            {
                if (ready.Elapsed > TimeSpan.FromSeconds(30))
                {
                    Dispose();
                    throw;
                }
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>While set, the opener only logs the URL, and the test plays the browser.</summary>
    public bool ManualBrowser
    {
        set
        {
            // A marker file is used because the opener script runs in its own process and can see
            // only the file system; deleting an absent marker is harmless, since File.Delete does
            // not throw for a missing file.
            if (value) File.WriteAllText(Path.Combine(_openerDirectory, "manual"), "");
            else File.Delete(Path.Combine(_openerDirectory, "manual"));
        }
    }

    /// <summary>The URLs handed to the browser so far.</summary>
    public string[] Opened()
    {
        var log = Path.Combine(_openerDirectory, "opened");
        // Lines are in the order the URLs were opened, which lets a test index the log by a count
        // taken earlier.
        return File.Exists(log) ? File.ReadAllLines(log) : [];
    }

    public void Dispose()
    {
        _server.Kill();
        _server.WaitForExit();
        _server.Dispose();
        Environment.SetEnvironmentVariable("PATH", _path);
        Directory.Delete(_openerDirectory, true);
    }
}

[Collection("Sign-in")]
public class OAuthTests : IClassFixture<SignInServerFixture>
{
    private readonly SignInServerFixture _server;
    /// <summary>
    /// The settings singleton is the same object the AuthenticationManagers below are built on, so
    /// these writes are what they read.
    /// </summary>
    private readonly IAuthenticationSettings _settings = ApiAuthenticationSettings.Instance;

    public OAuthTests(SignInServerFixture server)
    {
        _server = server;
        // As DMIControlWindow sets up Api mode.
        OAuthAuthenticationManager.AuthHost = ApiAuthenticationHelpers.GetAuthHost(server.ApiHost);
        OAuthAuthenticationManager.LogoutUrl = ApiAuthenticationHelpers.GetAuthLogout(server.ApiHost);
        OAuthAuthenticationManager.ClientSecret = ApiAuthenticationHelpers.GetClientSecret(server.ApiHost);
        // With no tokens and an expiry of MinValue, each test starts with no usable token.
        _settings.AccessToken = _settings.RefreshToken = _settings.IdentityToken = null;
        _settings.AccessTokenExpiry = DateTime.MinValue;
    }

    private static async Task<T> Within<T>(Task<T> task)
    {
        // Fails the test after 30 s instead of hanging on a browser flow that never completes.
        Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(30))));
        return await task;
    }

    private Task<bool> CheckAuthentication() => Within(new AuthenticationManager(ApiAuthenticationSettings.Instance).CheckApiAuthentication());

    [Fact]
    public async Task SignInStoresTokensAndRequestsCarryTheBearerToken()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, _server.ApiHost);

        Assert.True(await Within(new AuthenticationManager(ApiAuthenticationSettings.Instance).PrepareHttpRequest(request)));

        Assert.False(string.IsNullOrEmpty(_settings.AccessToken));
        Assert.False(string.IsNullOrEmpty(_settings.RefreshToken));
        Assert.False(string.IsNullOrEmpty(_settings.IdentityToken));
        // The new expiry must be more than 55 minutes away, well outside the five-minute refresh
        // window.
        Assert.True(_settings.AccessTokenExpiry > DateTime.Now.AddMinutes(55));
        Assert.Equal("Bearer " + _settings.AccessToken, request.Headers.Authorization.ToString());
    }

    [Fact]
    public async Task OnlyATokenWithinFiveMinutesOfExpiryIsRefreshed()
    {
        Assert.True(await CheckAuthentication());
        var (accessToken, refreshToken) = (_settings.AccessToken, _settings.RefreshToken);
        var opened = _server.Opened().Length;

        // Six minutes before expiry is outside the five-minute window, so the token must stay the
        // same; at four minutes it is inside, so both the access and refresh tokens must change.
        _settings.AccessTokenExpiry = DateTime.Now.AddMinutes(6);
        Assert.True(await CheckAuthentication());
        Assert.Equal(accessToken, _settings.AccessToken);

        _settings.AccessTokenExpiry = DateTime.Now.AddMinutes(4);
        Assert.True(await CheckAuthentication());
        Assert.NotEqual(accessToken, _settings.AccessToken);
        Assert.NotEqual(refreshToken, _settings.RefreshToken);
        Assert.True(_settings.AccessTokenExpiry > DateTime.Now.AddMinutes(55));
        // The refresh must not involve the browser, so the number of opened URLs stays the same.
        Assert.Equal(opened, _server.Opened().Length);
    }

    [Fact]
    public async Task FailedRefreshFallsBackToBrowserSignIn()
    {
        Assert.True(await CheckAuthentication());
        var opened = _server.Opened().Length;
        // An unknown refresh token makes the refresh fail, so success can come only from a new
        // browser sign-in, seen as exactly one more opened URL.
        _settings.RefreshToken = "revoked";
        _settings.AccessTokenExpiry = DateTime.Now.AddMinutes(4);

        Assert.True(await CheckAuthentication());

        Assert.Equal(opened + 1, _server.Opened().Length);
        Assert.False(string.IsNullOrEmpty(_settings.AccessToken));
        Assert.NotEqual("revoked", _settings.RefreshToken);
    }

    [Fact]
    public async Task SignOutOpensEndSessionAndClearsTokens()
    {
        Assert.True(await CheckAuthentication());

        await OAuthAuthenticationManager.Logout();

        Assert.Null(_settings.AccessToken);
        Assert.Null(_settings.RefreshToken);
        Assert.Null(_settings.IdentityToken);
        Assert.True(OAuthAuthenticationManager.HasAccessTokenExpired());
        // The expected end-session URL is AuthHost followed by endsession, with the escaped logout
        // URL as post_logout_redirect_uri; SpinUntil allows up to 5 s for it to appear in the log.
        var endSession = $"{OAuthAuthenticationManager.AuthHost}endsession?post_logout_redirect_uri={Uri.EscapeDataString(OAuthAuthenticationManager.LogoutUrl)}";
        Assert.True(SpinWait.SpinUntil(() => _server.Opened().Contains(endSession), 5000));
    }

    [Fact]
    public async Task RedirectWithWrongStateIsRefused()
    {
        var opened = _server.Opened().Length;
        // In manual mode the test follows the sign-in URL itself, with auto-redirect off, so it
        // can capture the redirect back to the client.
        _server.ManualBrowser = true;
        try
        {
            // Deliberately not awaited yet, because sign-in waits for the redirect that the test
            // sends by hand.
            var signIn = CheckAuthentication();
            Assert.True(SpinWait.SpinUntil(() => _server.Opened().Length > opened, 10000));
            using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var redirect = (await browser.GetAsync(_server.Opened()[opened])).Headers.Location.OriginalString;
            Assert.Contains("&state=", redirect);

            // Prefixing the state value with x makes it mismatch; the page still answers 200, but
            // the sign-in must report false.
            var page = await browser.GetAsync(redirect.Replace("&state=", "&state=x"));

            Assert.Equal(System.Net.HttpStatusCode.OK, page.StatusCode);
            Assert.False(await signIn);
        }
        finally
        {
            // Cleared in finally, so a failure here does not leave later tests in the class with a
            // browser that never follows URLs.
            _server.ManualBrowser = false;
        }
        Assert.Null(_settings.AccessToken);
        Assert.Null(_settings.RefreshToken);
    }
}
