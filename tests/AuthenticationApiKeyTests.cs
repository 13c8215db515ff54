/*
 * Checks API-key mode of AuthenticationManager. A key made of one GUID, or of two GUIDs joined by
 * '|', is accepted and sent unchanged as the ApiKey header. A key with any part that is not a GUID
 * makes PrepareHttpRequest return false and add no header.
 */
using System.Net.Http;
using BeldeVel.DataManagement.Client.Authentication;
using Xunit;

namespace BeldeVel.Tests;

public class AuthenticationApiKeyTests
{
    [Theory]
    [InlineData("0f8fad5b-d9cb-469f-a165-70867728950e")]
    [InlineData("0f8fad5b-d9cb-469f-a165-70867728950e|7c9e6679-7425-40de-944b-e07fc1f90ae7")]
    public async Task ValidKeyIsSentInTheApiKeyHeader(string key)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");

        Assert.True(await new AuthenticationManager(eAuthenticationMode.ApiKey, key).PrepareHttpRequest(request));
        // Single also proves the header is added only once.
        Assert.Equal(key, Assert.Single(request.Headers.GetValues("ApiKey")));
    }

    [Theory]
    [InlineData("not-a-guid")]
    [InlineData("0f8fad5b-d9cb-469f-a165-70867728950e|nope")]
    public async Task InvalidKeyIsRefusedWithoutHeader(string key)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");

        Assert.False(await new AuthenticationManager(eAuthenticationMode.ApiKey, key).PrepareHttpRequest(request));
        Assert.False(request.Headers.Contains("ApiKey"));
    }
}
