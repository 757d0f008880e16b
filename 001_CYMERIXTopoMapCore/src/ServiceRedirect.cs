using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CYMERIX.TopoMap.Core
{
    /// <summary>
    /// Sends a web client's requests to the base address in CYMERIX_TOPOMAP_SERVICES when it is set
    /// (a local stand-in of the services), keeping the original host in the path:
    /// https://host/path?query goes to {base}host/path?query. Unset, requests go out unchanged.
    /// </summary>
    internal sealed class ServiceRedirect : DelegatingHandler
    {
        public const string EnvironmentVariable = "CYMERIX_TOPOMAP_SERVICES";

        private readonly string? services;

        public ServiceRedirect(HttpMessageHandler? inner = null, string? services = null)
            : base(inner ?? new HttpClientHandler())
        {
            this.services = services ?? Environment.GetEnvironmentVariable(EnvironmentVariable);
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrWhiteSpace(services))
                request.RequestUri = new Uri(services!.TrimEnd('/') + "/" + request.RequestUri.Host + request.RequestUri.PathAndQuery);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
