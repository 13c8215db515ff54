/*
 * Holds client settings: ApiHost is fixed by the constructor, SSL defaults to on, rate limiting to
 * off, concurrent requests to at most 10, and FeatureFlag to null.
 */
using BeldeVel.DataManagement.Client.Config;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public class ApiClientConfig
	{
		public ApiClientConfig(string apiHost)
		{
			ApiHost = apiHost;
		}
		public string ApiHost { get; }
		public bool SslEnabled { get; set; } = true;
		public bool RateLimitingEnabled
		{
			get;
			set;
		} = false;
		public int MaxConcurrentRequests
		{
			get;
			set;
		} = 10;
		public string FeatureFlag { get; set; }
	}
}
