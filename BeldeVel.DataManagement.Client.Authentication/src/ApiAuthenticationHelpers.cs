/*
 * Derives the sign-in addresses from the DM API host: the sign-in server runs on the API's machine
 * on the next port (API "http://127.0.0.1:5000" gives sign-in "http://127.0.0.1:5001/"), and sign-out
 * returns the browser to the API host. A host without a scheme counts as https, as in ApiClient.
 */
namespace BeldeVel.DataManagement.Client.Authentication;

public static class ApiAuthenticationHelpers
{
    public static string GetAuthHost(string apiHost)
    {
        var api = GetApiUri(apiHost);
        return new UriBuilder(api.Scheme, api.Host, api.Port + 1).Uri.AbsoluteUri;
    }

    public static string GetAuthLogout(string apiHost)
    {
        return new Uri(GetApiUri(apiHost), "/signout-callback-oidc").AbsoluteUri;
    }

    /// <summary>
    /// The client secret registered with the sign-in server for this client.
    /// </summary>
    public static string GetClientSecret(string apiHost)
    {
        return "CLIENT_SECRET_PLACEHOLDER";
    }

    private static Uri GetApiUri(string apiHost)
    {
        return Uri.TryCreate(apiHost, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            ? uri
            : new Uri("https://" + apiHost);
    }
}
