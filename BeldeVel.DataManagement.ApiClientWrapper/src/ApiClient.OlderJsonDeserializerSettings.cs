/*
 * Holds the Newtonsoft.Json settings that every request method of the partial ApiClient uses to
 * deserialize response bodies.
 */
using BeldeVel.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using NodaTime;
using BeldeVel.DataManagement.Client.Authentication;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        protected JsonSerializerSettings _jsonDeserializerSettings;
    }
}
