/*
 * Holds the API host, fixed at construction, and a settable FeatureFlag string.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public class ApiClientConfig
    {
        public ApiClientConfig(string apiHost)
        {
            ApiHost = apiHost;
        }

        public string ApiHost { get; }

        public string FeatureFlag { get; set; }
    }
}
