/*
 * Holds one HttpClient for the whole process: Instance creates it with default settings on first
 * read, and Initialize supplies a custom handler only if called before that read.
 */
using System.Net.Http;

namespace BeldeVel.Core.NETStandard.Communication
{
    public static class GlobalHttpClient
    {
        private static HttpClient _instance;
        private static readonly object _lock = new object();
        public static HttpClient Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        Initialize(null);
                    }
                }
                return _instance;
            }
        }

        public static void Initialize(HttpClientHandler httpClientHandler)
        {
            lock (_lock)
            {
                if (_instance != null)
                {
                    // A second Initialize call, or one made after Instance was read, throws and keeps
                    // the existing client.
                    throw new System.InvalidOperationException("GlobalHttpClient is already initialized");
                }

                if (httpClientHandler != null)
                {
                    _instance = new HttpClient(httpClientHandler);
                }
                else
                {
                    _instance = new HttpClient();
                }
            }
        }
    }
}
