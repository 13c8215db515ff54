/*
 * Declares the JSON settings that every partial ApiClient part uses to deserialize response
 * bodies.
 */
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient : IDisposable, IApiClient
{
    protected JsonSerializerSettings _jsonDeserializerSettings;
}
