// Stand-in for the phone's network: there is no internet here, so like a hosts file it sends every
// request to the server stand-in (its scheme, host and port in place of the request's; path and query kept).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Platform
{
    public class Network : DelegatingHandler
    {
        readonly Uri server;

        Network(string server) : base(new HttpClientHandler())
        {
            this.server = new Uri(server);
        }

        /// <summary>An HttpClient whose every request goes to the server at that URL.</summary>
        public static HttpClient Client(string server) => new HttpClient(new Network(server));

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
            return base.SendAsync(request, cancellationToken);
        }
    }
}
