using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CYMERIX.TopoMap.Core.Updates
{
    /// <summary>
    /// Pregunta por una actualización en segundo plano. Un fallo de red o un manifiesto no válido se traga y se devuelve <c>null</c>: una actualización que no llega a comprobarse jamás estorba a quien está trabajando.
    /// </summary>
    public sealed class UpdateClient : IDisposable
    {
        private readonly HttpClient http;

        // The 30 s client timeout is an upper bound; CheckAsync cuts each check off sooner
        // with its own 8 s token.
        public UpdateClient() : this(new HttpClient(new ServiceRedirect()) { Timeout = TimeSpan.FromSeconds(30) })
        {
        }

        /// <summary>Para pruebas: inyecta el cliente HTTP, que pasa a ser de esta instancia.</summary>
        internal UpdateClient(HttpClient http)
        {
            this.http = http;
            http.DefaultRequestHeaders.UserAgent.ParseAdd(Strings.Default.UserAgentPrefix() + UpdateFeed.CurrentVersion);
        }

        /// <summary>
        /// Devuelve el manifiesto verificado si anuncia una versión más nueva que la actual; si no, <c>null</c>.
        /// </summary>
        public async Task<UpdateManifest> CheckAsync(CancellationToken cancellationToken = default)
        {
            if (!UpdateFeed.IsConfigured) return null;

            try
            {
                // Linked to the caller's token, so either the caller's cancellation or the 8 s
                // limit stops the request.
                using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeout.CancelAfter(TimeSpan.FromSeconds(8));
                    {
                        // The UTC timestamp query makes every URL different, so no intermediate
                        // cache returns an older feed.
                        string url = UpdateFeed.FeedUrl + Strings.Default.TimestampQuery() + DateTime.UtcNow.ToString(Strings.Default.TimestampFormat(), CultureInfo.InvariantCulture);
                        using (HttpResponseMessage response = await http.GetAsync(url, timeout.Token).ConfigureAwait(false))
                        {
                            HttpDiagnostics.Inspect(response);
                            if (!response.IsSuccessStatusCode) return null;

                            string feed = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // The feed is verified with default keys, and a bad feed throws
                            // UpdateException, which the catch below turns into null.
                            UpdateManifest manifest = UpdateFeed.Read(feed);
                            // An equal or older version gives null, so the caller only sees real
                            // updates.
                            return UpdateFeed.IsNewer(manifest.Version, UpdateFeed.CurrentVersion) ? manifest : null;
                        }
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UpdateException)
            {
                // Only network, timeout and manifest failures are swallowed; any other exception
                // still reaches the caller.
                return null; // sin red, tiempo agotado o manifiesto no válido: no se molesta al usuario
            }
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }
}
