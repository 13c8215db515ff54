/*
 * One HTTP transfer's client, handed back to the transfer callbacks with the caller's tag.
 */
using System.Net.Http;

namespace BeldeVel.Core.NETStandard.Http {
    public class HttpClientContainer {
        public HttpClientContainer(HttpClient client) {
            Client = client;
        }

        public HttpClient Client { get; }
    }
}
