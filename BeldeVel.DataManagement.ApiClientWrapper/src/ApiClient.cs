/*
 * Wraps an HttpClient to call the data service's REST endpoints for account options, accounts,
 * custom property definitions, setups and item mileage. A constructor fixes the base address, the
 * JSON settings, the default headers and, when rate limiting is on, a concurrency semaphore. Each
 * public method then builds a relative URL with query text from BuildUrlParameters and hands it to
 * SendRequest or SendRequestWithJsonContent, along with the account id if there is one. The
 * response becomes an ApiGetResult or a bool. Request bodies are written with
 * JsonSerializerSettings, while responses are read with _jsonDeserializerSettings, which carries
 * the NodaTime converters and type-name handling. The account, definition and setup methods let
 * exceptions propagate, whereas the mileage methods catch every exception and report it as an
 * InternalServerError result.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Api.Models.Mileage;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Client.Authentication;
using AuthenticationManager = BeldeVel.DataManagement.Client.Authentication.AuthenticationManager;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        private const double DEFAULT_TIMEOUT_SECONDS = 100.0;
        /// <summary>
        /// Passed as the timeout to SendRequest by the part-item, assembly-iteration, all-mileage,
        /// compute and status calls. 1200 seconds is 20 minutes, one minute under the 21-minute
        /// HttpClient.Timeout set in CreateHttpClient.
        /// </summary>
        private const double MAX_TIMEOUT_SECONDS = 1200.0;

        /// <summary>
        /// Either created in CreateHttpClient or taken from the caller. SetHeaders adds to this
        /// instance's DefaultRequestHeaders, so a caller's client that is also used elsewhere
        /// carries those headers there too.
        /// </summary>
        private HttpClient _httpClient;
        /// <summary>
        /// Set to true only in CreateHttpClient, so it records that this class built the client
        /// itself; the constructors that accept an HttpClient leave it false.
        /// </summary>
        private bool _shouldDisposeHttpClient;

        /// <summary>
        /// Copied from the config and read only by SetupLimiter; the constructors without a config
        /// leave it at zero.
        /// </summary>
        private readonly int _maxConcurrentRequests;

        /// <summary>
        /// Settings for serializing request bodies. They carry no NodaTime converters and no
        /// type-name handling, unlike _jsonDeserializerSettings.
        /// </summary>
        public JsonSerializerSettings JsonSerializerSettings { get; private set; }
        /// <summary>
        /// Settings used for every response parse. It is protected and not readonly, so a derived
        /// class can read or replace it after construction.
        /// </summary>
        protected JsonSerializerSettings _jsonDeserializerSettings;
        /// <summary>
        /// Prefix of the URLs that some parts build; empty, because the HttpClient's BaseAddress
        /// already holds the host.
        /// </summary>
        protected string _apiEndpoint = "";
        private AuthenticationManager _authenticationManager;

        /// <summary>
        /// Stays false unless a config-based constructor copies the value from ApiClientConfig. It
        /// is readonly, so it cannot change after construction.
        /// </summary>
        private readonly bool _rateLimitingEnabled = false;

        /// <summary>
        /// Created only by SetupLimiter when rate limiting is on; otherwise it stays null for the
        /// life of the client.
        /// </summary>
        private SemaphoreSlim _concurrencyLimiter;

        /// <summary>
        /// Uses a fixed host with a client from CreateHttpClient. It never calls SetHeaders or
        /// SetupLimiter, so this client has no User-Agent or FeatureFlag headers and no semaphore.
        /// </summary>
        public ApiClient(AuthenticationManager authenticationManager)
        {
            _authenticationManager = authenticationManager;
            CreateHttpClient("https://dm-api.service.example/", true);
            ConfigureSerialization();
        }

        /// <summary>
        /// Primary implementation of the API Client. 
        /// Provide an AuthenticationManager and an ApiClientConfig to create an API Client.
        /// </summary>
        /// <param name="authenticationManager">An initialized AuthenticationManager</param>
        /// <param name="config">Configuration options to configure the Api Client with</param>
        public ApiClient(AuthenticationManager authenticationManager, ApiClientConfig config)
        {
            string host = config.ApiHost;
            _rateLimitingEnabled = config.RateLimitingEnabled;
            _maxConcurrentRequests = config.MaxConcurrentRequests;

            //check to see whether the host input is just a URI
            //if this is the case we want to make sure our api host string does not end in a double slash
            if
            (
                (Uri.TryCreate(host, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttps) ||
                (Uri.TryCreate(host, UriKind.Absolute, out uri) && !config.SslEnabled && uri.Scheme == Uri.UriSchemeHttp) ||
                Uri.TryCreate("https://" + host, UriKind.Absolute, out uri)
            )
            {
                host = new Uri(uri, "/").AbsoluteUri;
            }

            _authenticationManager = authenticationManager;

            // This must come before SetHeaders, which writes to _httpClient's default headers and
            // would hit a null client if the client did not exist yet.
            CreateHttpClient(host, config.SslEnabled);

            ConfigureSerialization();

            SetHeaders(config);

            // Runs last, reading _rateLimitingEnabled and _maxConcurrentRequests, which were set
            // at the top of the constructor.
            SetupLimiter();
        }

        /// <summary>
        /// Legacy support to create an API Client by providing only a host.
        /// </summary>
        /// <param name="authenticationManager">An initialized AuthenticationManager</param>
        /// <param name="apiHost">The host to target for all the queries</param>
        public ApiClient(AuthenticationManager authenticationManager, string apiHost) : this(authenticationManager, new ApiClientConfig(apiHost))
        {

        }

        /// <summary>
        /// Legacy support to create an API Client by providing an HttpClient.
        /// New implementations should use the constructor accepting a ApiClientConfig object.
        /// </summary>
        /// <param name="authenticationManager">An initialized AuthenticationManager</param>
        /// <param name="httpClient">The client to use for requests</param>
        public ApiClient(AuthenticationManager authenticationManager, HttpClient httpClient)
        {
            _authenticationManager = authenticationManager;
            // The caller's client is kept as it is, including its BaseAddress and Timeout. No
            // limiter is set up, and null is passed to SetHeaders, so only the User-Agent entries
            // are added.
            _httpClient = httpClient;

            ConfigureSerialization();
            SetHeaders(null);
        }

        /// <summary>
        /// Primary implementation of the ApiClient when using an HttpClient.
        /// Provide an HttpClient, an Authentication Manager and an Api Client Configuration. 
        /// </summary>
        /// <param name="httpClient">The http client to use for outgoing requests</param>
        /// <param name="authenticationManager">An initialized AuthenticationManager</param>
        /// <param name="config">An ApiClientConfig to configure the request options</param>
        public ApiClient(HttpClient httpClient, AuthenticationManager authenticationManager, ApiClientConfig config)
        {
            // Unlike the constructor above, the check below rewrites only https addresses and
            // ignores SslEnabled.
            string host = config.ApiHost;
            _rateLimitingEnabled = config.RateLimitingEnabled;
            _maxConcurrentRequests = config.MaxConcurrentRequests;

            //check to see whether the host input is just a URI
            //if this is the case we want to make sure our api host string does not end in a double slash
            if
            (
                (Uri.TryCreate(config.ApiHost, UriKind.Absolute, out var uri) ||
                Uri.TryCreate("https://" + config.ApiHost, UriKind.Absolute, out uri)) && uri.Scheme == Uri.UriSchemeHttps
            )
            {
                host = new Uri(uri, "/").AbsoluteUri;
            }

            // Overwrites any BaseAddress already on the caller's client. new Uri throws
            // UriFormatException if host is still not an absolute URI, and HttpClient rejects this
            // change once the client has started sending requests.
            httpClient.BaseAddress = new Uri(host);

            _authenticationManager = authenticationManager;
            _httpClient = httpClient;

            ConfigureSerialization();
            SetHeaders(config);

            SetupLimiter();
        }

        private void SetupLimiter()
        {
            // Returns early when rate limiting is off, leaving _concurrencyLimiter null.
            if (!_rateLimitingEnabled) { return; }

            // Initial and maximum count are both MaxConcurrentRequests, so up to that many holders
            // can enter at once. SemaphoreSlim throws ArgumentOutOfRangeException for a maximum
            // below 1, so with rate limiting on the config must give at least 1.
            _concurrencyLimiter = new SemaphoreSlim(_maxConcurrentRequests, _maxConcurrentRequests);
        }

        /// <summary>
        /// Each constructor that uses this method calls it once. Headers.Add appends, so a second
        /// call would add the User-Agent entries again.
        /// </summary>
        private void SetHeaders(ApiClientConfig? config)
        {
            // A null config, or an empty FeatureFlag, adds no FeatureFlag header.
            if (config != null && !string.IsNullOrEmpty(config.FeatureFlag))
            {
                _httpClient.DefaultRequestHeaders.Add("FeatureFlag", config.FeatureFlag);
            }

            //versioning
            var productValue = new ProductHeaderValue(nameof(BeldeVel) + '.' + nameof(DataManagement) + '.' + nameof(ApiClientWrapper), Assembly.GetExecutingAssembly().GetName().Version.ToString());
            // The product token is built from nameof for each namespace part, giving
            // "BeldeVel.DataManagement.ApiClientWrapper" followed by a slash and the executing
            // assembly's version. Using nameof keeps the text in step if those namespaces are
            // renamed.
            var userAgent = new ProductInfoHeaderValue(productValue);
            //OS specific version
            var userAgentOs = new ProductInfoHeaderValue($"({Environment.OSVersion.ToString().Replace(" ", "_")})");

            // The product token goes first and the OS comment second. ProductInfoHeaderValue's
            // single-string constructor takes a comment, which must be wrapped in parentheses, and
            // every space in Environment.OSVersion's text becomes an underscore, so "A B C" is
            // sent as "(A_B_C)".
            _httpClient.DefaultRequestHeaders.UserAgent.Add(userAgent);
            _httpClient.DefaultRequestHeaders.UserAgent.Add(userAgentOs);
        }

        private void ConfigureSerialization()
        {
            JsonSerializerSettings = new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None
            };
            // Both settings turn off Json.NET's date parsing, so date text reaches the NodaTime
            // converters as plain strings instead of first being read as DateTime.
            // TypeNameHandling.All lets "$type" entries in a response choose the concrete type,
            // and those names are resolved through ModelTypesBinder.
            _jsonDeserializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                DateParseHandling = DateParseHandling.None,
                SerializationBinder = new ModelTypesBinder()
            };

            // ConfigureForNodaTime adds NodaTime converters backed by the Tzdb zone provider. Only
            // the deserializer gets them; request bodies are written with JsonSerializerSettings,
            // which has none.
            _jsonDeserializerSettings = _jsonDeserializerSettings.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
        }

        private void CreateHttpClient(string apiEndpoint, bool sslEnabled = true)
        {
            var handler = new HttpClientHandler();

            // This is the only place the flag is set, and it is set together with creating the
            // client and handler here.
            _shouldDisposeHttpClient = true;

            _httpClient = new HttpClient(handler);
            // An empty endpoint leaves BaseAddress null, so the relative URLs built below would
            // have nothing to resolve against.
            if (!string.IsNullOrEmpty(apiEndpoint))
            {
                _httpClient.BaseAddress = new Uri(apiEndpoint);
            }
            // Applies to every request on this client. It is one minute longer than
            // MAX_TIMEOUT_SECONDS, which is 1200 seconds.
            _httpClient.Timeout = TimeSpan.FromMinutes(21);
        }

        /// <summary>
        /// Replaces the held manager. The HttpClient, its headers and the limiter are left as they
        /// are.
        /// </summary>
        public void UpdateAuthenticationManager(AuthenticationManager authenticationManager)
        {
            _authenticationManager = authenticationManager;
        }

        public async Task<ApiGetResult<ApiAccountOptionsModel>> GetAccountOptionsById(string accountId, ApiGetOptions options)
        {
            // accountId serves both as the path segment and as the account passed to SendRequest.
            string relativeUrl = "AccountOptions/" + accountId;

            // Starts empty, so the query text comes from options alone. When BuildUrlParameters
            // returns an empty string, no "?" is appended.
            Dictionary<string, string> urlParametersLookup = [];
            string urlParameters = BuildUrlParameters(options, urlParametersLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            //if not successful, return empty result with the statuscode
            if (!response.IsSuccessStatusCode)
            {
                // The body is not read on failure. The result holds null data, false, the status
                // code and the server's reason phrase.
                return new ApiGetResult<ApiAccountOptionsModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // Exceptions from SendRequest or from parsing propagate to the caller, unlike in the
            // mileage methods. An empty body deserializes to null, which is still returned as a
            // success.
            var accountOptions = JsonConvert.DeserializeObject<ApiAccountOptionsModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiAccountOptionsModel>(accountOptions, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiAccountInformationModel>>> GetAllAccounts(ApiGetOptions options)
        {
            string relativeUrl = "Accounts/GetAll";

            Dictionary<string, string> urlParametersLookup = [];
            string urlParameters = BuildUrlParameters(options, urlParametersLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl += "?" + urlParameters;
            }

            // Passes null as the account because the URL names none; options are the only source
            // of query text.
            var response = await SendRequest(null, HttpMethod.Get, relativeUrl);

            //if not successful, return empty result with the statuscode
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAccountInformationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var accountOptions = JsonConvert.DeserializeObject<List<ApiAccountInformationModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAccountInformationModel>>(accountOptions, true, response.StatusCode);
        }

        public async Task<bool> UpdateAccountOptions(string accountId, UpdateModel updateModel)
        {
            string relativeUrl = "AccountOptions/" + accountId;

            // The update model is sent as a JSON PUT body. Only success or failure comes back, so
            // the status code and reason phrase are dropped.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<ApiCustomPropertyDefinitionModel>> GetDefinitionById(string accountId, string definitionId, ApiGetOptions options)
        {
            // The definition id forms the path, while accountId goes only to SendRequest.
            string relativeUrl = "Definitions/" + definitionId;

            Dictionary<string, string> urlParametersLookup = [];
            string urlParameters = BuildUrlParameters(options, urlParametersLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            //if not successful, return empty result with the statuscode
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCustomPropertyDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var definition = JsonConvert.DeserializeObject<ApiCustomPropertyDefinitionModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCustomPropertyDefinitionModel>(definition, true, response.StatusCode);
        }

        public async Task<ApiGetResult<ApiCustomPropertyDefinitionModel>> GetSetupDefinitionForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            string relativeUrl = "Definitions/SetupForEventCar";

            // nameof makes the query keys "eventId" and "carId", the same as the parameter names,
            // so renaming a parameter renames its query key.
            Dictionary<string, string> urlParametersLookup = new()
            {
                { nameof(eventId), eventId },
                { nameof(carId), carId}
            };
            string urlParameters = BuildUrlParameters(options, urlParametersLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            //if not successful, return empty result with the statuscode
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCustomPropertyDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var definition = JsonConvert.DeserializeObject<ApiCustomPropertyDefinitionModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCustomPropertyDefinitionModel>(definition, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiCustomPropertyDefinitionModel>>> GetDefinitionsByType(string? accountId, eCustomPropertyDefinitionType definitionType, ApiGetOptions options)
        {
            // Interpolating the enum writes a defined member by its name, not by its number.
            string relativeUrl = $"Definitions/ByType/{definitionType}";

            Dictionary<string, string> urlParametersLookup = [];
            // accountId is optional here. It becomes a query parameter only when it is non-empty,
            // yet it is passed to SendRequest even when null or empty.
            if (!string.IsNullOrEmpty(accountId))
            {
                urlParametersLookup.Add(nameof(accountId), accountId);
            }

            string urlParameters = BuildUrlParameters(options, urlParametersLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            //if not successful, return empty result with the statuscode
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiCustomPropertyDefinitionModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var definitions = JsonConvert.DeserializeObject<List<ApiCustomPropertyDefinitionModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiCustomPropertyDefinitionModel>>(definitions, true, response.StatusCode);
        }

        public async Task<bool> UpdateDefinition(string accountId, string id, UpdateCustomPropertyDefinitionModel updateModel)
        {
            string relativeUrl = "Definitions/" + id;

            // Like UpdateAccountOptions, this reports only IsSuccessStatusCode.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<TyreMileageRecord>>> GetTyreMileage(string accountId, MultipleTyreMileageRequest requestModel)
        {
            // Same as the three-argument overload with no cutoff, so no cutoffDate parameter is
            // added.
            return await GetTyreMileage(accountId, requestModel, null);
        }

        public async Task<ApiGetResult<List<TyreMileageRecord>>> GetTyreMileage(string accountId, MultipleTyreMileageRequest requestModel, Instant? cutoffDate)
        {
            // Everything from URL building to deserializing sits inside the try, so any exception
            // comes back as a failed result with InternalServerError and the exception message
            // instead of being thrown.
            try
            {
                string relativeUrl = "Mileage/Tyres";
                Dictionary<string, string> urlParameters = [];
                if (cutoffDate.HasValue)
                {
                    // Formats the Instant as its UTC calendar date using the invariant culture.
                    // The time of day is dropped, so two Instants on the same UTC day send the
                    // same cutoffDate.
                    urlParameters.Add(nameof(cutoffDate), cutoffDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                }
                // Null options are passed, so at most the cutoff entry contributes to the query
                // text.
                string urlParametersString = BuildUrlParameters(null, urlParameters);
                if (!string.IsNullOrEmpty(urlParametersString))
                {
                    relativeUrl += "?" + urlParametersString;
                }

                string serializedModel = JsonConvert.SerializeObject(requestModel, JsonSerializerSettings);
                // The request model is serialized with JsonSerializerSettings and sent as a UTF-8
                // JSON body on the GET. No timeout argument is given here, unlike the other
                // mileage calls.
                var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl, new StringContent(serializedModel, Encoding.UTF8, "application/json"));

                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseString))
                    {
                        // An empty body on a success status is reported as a failure with its own
                        // message, while the result keeps the success status code.
                        return new ApiGetResult<List<TyreMileageRecord>>(null, false, response.StatusCode, "No tyres found on server.");
                    }
                    var responseModel = JsonConvert.DeserializeObject<List<TyreMileageRecord>>(responseString, _jsonDeserializerSettings);
                    return new ApiGetResult<List<TyreMileageRecord>>(responseModel, true, response.StatusCode);
                }
                else
                {
                    return new ApiGetResult<List<TyreMileageRecord>>(null, false, response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                return new ApiGetResult<List<TyreMileageRecord>>(null, false, HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ApiGetResult<List<ItemMileage>>> GetPartItemMileage(string accountId, string partItemId)
        {
            // Wraps the one id in a list of capacity 1 and delegates to the multiple-item call, so
            // even a single item comes back as a list.
            return await GetMultiplePartItemMileages(accountId, new MultipleItemMileageRequest() { PartItemIds = new List<string>(1) { partItemId } });
        }

        public async Task<ApiGetResult<List<ItemMileage>>> GetMultiplePartItemMileages(string accountId, MultipleItemMileageRequest requestModel)
        {
            try
            {
                string relativeUrl = "Mileage/PartItems";
                string serializedModel = JsonConvert.SerializeObject(requestModel, JsonSerializerSettings);
                // MAX_TIMEOUT_SECONDS gives this call up to 1200 seconds. Parsing, empty-body
                // handling and exception handling follow the same pattern as GetTyreMileage.
                var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl, new StringContent(serializedModel, Encoding.UTF8, "application/json"), MAX_TIMEOUT_SECONDS);

                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseString))
                    {
                        return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, "The part items requested were not found.");
                    }
                    var responseModel = JsonConvert.DeserializeObject<List<ItemMileage>>(responseString, _jsonDeserializerSettings);
                    return new ApiGetResult<List<ItemMileage>>(responseModel, true, response.StatusCode);
                }
                else
                {
                    return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                return new ApiGetResult<List<ItemMileage>>(null, false, HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ApiGetResult<List<ItemMileage>>> GetAssemblyIterationMileage(string accountId, string assemblyIterationId)
        {
            // Same pattern as GetPartItemMileage, but this fills only AssemblyIterationIds in the
            // request model.
            return await GetMultipleAssemblyIterationMileages(accountId, new MultipleItemMileageRequest() { AssemblyIterationIds = new List<string>(1) { assemblyIterationId } });
        }

        public async Task<ApiGetResult<List<ItemMileage>>> GetMultipleAssemblyIterationMileages(string accountId, MultipleItemMileageRequest requestModel)
        {
            try
            {
                string relativeUrl = "Mileage/AssemblyIterations";
                string serializedModel = JsonConvert.SerializeObject(requestModel, JsonSerializerSettings);
                // Body, timeout and error handling match GetMultiplePartItemMileages; only the
                // path and the not-found message differ.
                var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl, new StringContent(serializedModel, Encoding.UTF8, "application/json"), MAX_TIMEOUT_SECONDS);

                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseString))
                    {
                        return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, "The assembly iterations requested were not found.");
                    }
                    var responseModel = JsonConvert.DeserializeObject<List<ItemMileage>>(responseString, _jsonDeserializerSettings);
                    return new ApiGetResult<List<ItemMileage>>(responseModel, true, response.StatusCode);
                }
                else
                {
                    return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                return new ApiGetResult<List<ItemMileage>>(null, false, HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ApiGetResult<MileagesResult?>> GetAllMileages(string accountId)
        {
            try
            {
                string relativeUrl = "Mileage/All";
                Dictionary<string, string> urlParameters = new() { { "accountId", accountId } };
                // The accountId entry is always present, so "?" is appended unconditionally,
                // giving "Mileage/All?" followed by the built query.
                relativeUrl = relativeUrl + "?" + BuildUrlParameters(null, urlParameters);

                var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl, timeoutSeconds: MAX_TIMEOUT_SECONDS);

                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();


                    if (string.IsNullOrEmpty(responseString))
                    {
                        return new ApiGetResult<MileagesResult?>(null, false, response.StatusCode, "No part items found on the requested account.");
                    }

                    // If the body is JSON null, responseModel is null and reading Status throws.
                    // The catch turns that into an InternalServerError result.
                    var responseModel = JsonConvert.DeserializeObject<MileagesResult?>(responseString, _jsonDeserializerSettings);

                    // InProgress, NotFound and Corrupted come back as success with null data
                    // and an explanatory message, so callers must check the data for null even
                    // when the call succeeded. Any other status returns the full model.
                    switch (responseModel.Status)
                    {
                        case eMileageComputationStatus.InProgress:
                            return new ApiGetResult<MileagesResult?>(null, true, response.StatusCode, "Item mileages are currently processing and will be ready soon.");
                        case eMileageComputationStatus.NotFound:
                            return new ApiGetResult<MileagesResult?>(null, true, response.StatusCode, "Item mileages have never been computed. Please request to recompute them.");
                        case eMileageComputationStatus.Corrupted:
                            return new ApiGetResult<MileagesResult?>(null, true, response.StatusCode, "Saved item mileages have been corrupted. Please request to recompute them.");
                    }

                    return new ApiGetResult<MileagesResult?>(responseModel, true, response.StatusCode);
                }
                else
                {
                    return new ApiGetResult<MileagesResult?>(null, false, response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                return new ApiGetResult<MileagesResult?>(null, false, HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ApiGetResult<eMileageAddToQueueStatus>> ComputeAllMileages(string accountId, bool ignoreLocks)
        {
            try
            {
                string relativeUrl = "Mileage/Compute";
                Dictionary<string, string> urlParameters = new()
                {
                    { nameof(accountId), accountId },
                    { nameof(ignoreLocks),ignoreLocks.ToString() }
                };
                relativeUrl = relativeUrl + "?" + BuildUrlParameters(null, urlParameters);

                // The recompute request is sent as a GET with the 1200-second timeout, and
                // accountId appears both in the query and as the account passed to SendRequest.
                var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl, timeoutSeconds: MAX_TIMEOUT_SECONDS);

                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    // Only the Result enum is taken from QueueMileageResult; the rest of the model
                    // is discarded.
                    var responseModel = JsonConvert.DeserializeObject<QueueMileageResult>(responseString, _jsonDeserializerSettings);
                    return new ApiGetResult<eMileageAddToQueueStatus>(responseModel.Result, true, response.StatusCode);
                }
                else
                {
                    // On failure the data is eMileageAddToQueueStatus.FailedToAddToQueue, and the catch below
                    // does the same, so the data always holds a status.
                    return new ApiGetResult<eMileageAddToQueueStatus>(eMileageAddToQueueStatus.FailedToAddToQueue, false, response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                return new ApiGetResult<eMileageAddToQueueStatus>(eMileageAddToQueueStatus.FailedToAddToQueue, false, HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ApiGetResult<MileageStatusResult>> GetMileageComputationStatus(string accountId)
        {
            try
            {
                string relativeUrl = "Mileage/Status";
                Dictionary<string, string> urlParameters = new() { { nameof(accountId), accountId } };
                // "?" is appended unconditionally because the accountId entry is always present.
                relativeUrl += "?" + BuildUrlParameters(null, urlParameters);

                var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl, timeoutSeconds: MAX_TIMEOUT_SECONDS);

                if (response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    var responseModel = JsonConvert.DeserializeObject<MileageStatusResult>(responseString, _jsonDeserializerSettings);
                    return new ApiGetResult<MileageStatusResult>(responseModel, true, response.StatusCode);
                }
                else
                {
                    // Failures still carry a MileageStatusResult set to Errored, both for an
                    // error status here and for an exception in the catch below.
                    return new ApiGetResult<MileageStatusResult>(new MileageStatusResult(eMileageComputationStatus.Errored), false, response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                return new ApiGetResult<MileageStatusResult>(new MileageStatusResult(eMileageComputationStatus.Errored), false, HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public async Task<ApiGetResult<List<ApiSetupModel>>> GetSetupByName(string accountId, string setupName, string eventId, string carId, ApiGetOptions options)
        {
            // EscapeDataString keeps the name as one path segment, so "Qual 1/B" becomes
            // "Qual%201%2FB".
            string relativeUrl = "Setups/ByName/" + Uri.EscapeDataString(setupName);

            Dictionary<string, string> urlParametersLookup = new()
            {
                { nameof(eventId), eventId },
                { nameof(carId), carId}
            };
            // The eventId and carId entries are always present, so the query is non-empty here
            // however options are set.
            string urlParameters = BuildUrlParameters(options, urlParametersLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            //if not successful, return empty result with the statuscode
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiSetupModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The body is read as a list of setups. Exceptions are not caught in this method, as
            // with the other setup and definition calls.
            var setups = JsonConvert.DeserializeObject<List<ApiSetupModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiSetupModel>>(setups, true, response.StatusCode);
        }
    }
}
