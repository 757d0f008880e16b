/*
 * Turns a free-text query into a list of place results, answering coordinate strings locally and
 * sending anything else to the Nominatim search service. Network lookups pass through one
 * semaphore and a shared timestamp, so requests from all concurrent callers go out one at a time
 * with a minimum spacing between sends. The JSON reply is parsed by Parse into results, and
 * records with bad or out-of-range numbers are skipped. Transport failures and timeouts are turned
 * into PlaceSearchException, but cancellation by the caller is passed through unchanged.
 */
namespace CYMERIX.TopoMap.Core.Geo {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net.Http;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Resolves a place or coordinate string into geographic positions.
    ///
    /// A query that is already in a coordinate format is answered offline; anything else is
    /// given to the Nominatim geocoding service.
    /// </summary>
    public sealed class PlaceSearch : IDisposable {
        /// <summary>
        /// Each query is appended to this base as a JSON-format request with the escaped text as
        /// the q parameter.
        /// </summary>
        public const string Endpoint = "https://nominatim.openstreetmap.org/search";

        /// <summary>
        /// Either built by CreateClient and owned here, or supplied by the caller and left open on
        /// Dispose.
        /// </summary>
        private readonly HttpClient http;
        private readonly bool ownsClient;
        /// <summary>
        /// Admits one lookup at a time, so the spacing check and the update of lastRequest never
        /// interleave.
        /// </summary>
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Starts at MinValue so the first request computes a large negative wait and is sent at
        /// once.
        /// </summary>
        private DateTime lastRequest = DateTime.MinValue;

        /// <summary>
        /// Builds its own client, which Dispose will release.
        /// </summary>
        public PlaceSearch() : this(CreateClient(), true) {
        }

        /// <summary>
        /// Uses the caller's client without taking ownership, so Dispose leaves it open.
        /// </summary>
        public PlaceSearch(HttpClient http) : this(http, false) {
        }

        private PlaceSearch(HttpClient http, bool ownsClient) {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
            this.ownsClient = ownsClient;
        }

        /// <summary>Looks up a place or parses a coordinate string.</summary>
        public async Task<IReadOnlyList<PlaceResult>> SearchAsync(string query, CancellationToken cancellationToken = default) {
            // Blank or null input returns an empty list without touching the network.
            if (string.IsNullOrWhiteSpace(query)) { return Array.Empty<PlaceResult>(); }

            // Parsed coordinates are answered offline with no bounds, and are named with invariant
            // formatting so the decimal separator does not depend on locale.
            if (CoordinateParser.TryParse(query, out GeoPoint point)) {
                string name = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", point.Latitude, point.Longitude);
                return new[] { new PlaceResult(name, point, null) };
            }

            string url = Endpoint + "?format=json&q=" + Uri.EscapeDataString(query.Trim());
            // Acquired before the try, so the finally only releases a gate that is actually held;
            // cancellation while waiting propagates as-is.
            await gate.WaitAsync(cancellationToken).ConfigureAwait(false);
            try {
                // For example, if the last send was 0.4 s ago, the wait is 1.1 − 0.4 = 0.7 s;
                // after 1.1 s or more it is zero or negative and no delay happens.
                TimeSpan wait = RequestInterval - (DateTime.UtcNow - lastRequest);
                if (wait > TimeSpan.Zero) {
                    await Task.Delay(wait, cancellationToken).ConfigureAwait(false);
                }
                // Stamped before sending, so spacing is measured between send starts and a failed
                // request still counts.
                lastRequest = DateTime.UtcNow;

                using (HttpResponseMessage response = await http.GetAsync(url, cancellationToken).ConfigureAwait(false)) {
                    // Thrown inside the try, but none of the catch clauses below match it, so it
                    // reaches the caller unwrapped.
                    if (!response.IsSuccessStatusCode) {
                        throw new PlaceSearchException("Place search failed with HTTP status " +
                                                       ((int)response.StatusCode).ToString() + ".", null);
                    }
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return Parse(body);
                }
            }
            catch (HttpRequestException exception) {
                throw new PlaceSearchException("The place search service could not be reached.", exception);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested) {
                throw new PlaceSearchException("The place search timed out.", exception);
            }
            finally {
                // Runs on success, HTTP error, wrapped failures and cancellation alike.
                gate.Release();
            }
        }

        /// <summary>
        /// Never throws for bad content: blank text or JSON that fails to deserialize yields an
        /// empty list.
        /// </summary>
        internal static IReadOnlyList<PlaceResult> Parse(string body) {
            List<PlaceResult> results = new List<PlaceResult>();
            if (string.IsNullOrWhiteSpace(body)) { return results; }

            Response[] response;
            try {
                // The reply is expected to be a top-level JSON array of records.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Response[]));
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
                    response = serializer.ReadObject(stream) as Response[];
                }
            }
            catch (SerializationException) {
                return results;
            }

            // A null result, such as a literal JSON null, is treated as no records.
            foreach (Response record in response ?? System.Array.Empty<Response>()) {
                // Latitude and longitude arrive as strings; a record is dropped if either is
                // missing or unparsable.
                if (!TryParse(record.Latitude, out double latitude) ||
                    !TryParse(record.Longitude, out double longitude)) { continue; }

                // Coordinates outside ±90 latitude or ±180 longitude drop the record.
                if (latitude < -90.0 || latitude > 90.0 ||
                    longitude < -180.0 || longitude > 180.0) { continue; }

                GeoBounds? bounds = null;
                // Indices are read as south, north, west, east; for example
                // ["47.1","47.3","8.4","8.6"] gives bounds (47.1, 8.4, 47.3, 8.6). A box with west
                // ≥ east or out of range is discarded, but the record itself is kept with null
                // bounds.
                if (record.BoundingBox != null && record.BoundingBox.Length == 4 &&
                    TryParse(record.BoundingBox[0], out double south) &&
                    TryParse(record.BoundingBox[1], out double north) &&
                    TryParse(record.BoundingBox[2], out double west) &&
                    TryParse(record.BoundingBox[3], out double east) &&
                    south < north && west < east && south >= -90.0 && north <= 90.0 &&
                    west >= -180.0 && east <= 180.0) {
                    bounds = new GeoBounds(south, west, north, east);
                }

                results.Add(new PlaceResult(record.DisplayName ?? string.Empty,
                                            new GeoPoint(latitude, longitude), bounds));
            }
            return results;
        }

        /// <summary>
        /// Invariant culture with NumberStyles.Float accepts a sign, decimal point and exponent but
        /// no thousands separators; null input returns false.
        /// </summary>
        private static bool TryParse(string value, out double number) {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// The public Nominatim instance explicitly asks for no more than one request per second.
        /// A minimal gap is enforced between the requests actually sent, across all searches.
        /// </summary>
        private static readonly TimeSpan RequestInterval = TimeSpan.FromSeconds(1.1);

        /// <summary>Creates the HTTP client used when none is supplied.</summary>
        private static HttpClient CreateClient() {
            // A request running past 15 seconds is reported as the timeout error by the filtered
            // catch in SearchAsync.
            HttpClient client = new HttpClient(new ServiceRedirect()) { Timeout = TimeSpan.FromSeconds(15) };
            // Nominatim's usage policy asks for an identifying user agent.
            string version = typeof(PlaceSearch).Assembly.GetName().Version?.ToString(3) ?? "unknown";
            // Nominatim's usage policy requires an identifying agent; the version is cut to three
            // parts, or "unknown" when absent.
            client.DefaultRequestHeaders.UserAgent.ParseAdd($"TopoMap/{version} (https://maps.example)");
            return client;
        }

        /// <summary>
        /// The gate is always disposed; the client only when this instance created it.
        /// </summary>
        public void Dispose() {
            if (ownsClient) {
                http.Dispose();
            }
            gate.Dispose();
        }

        /// <summary>One record of the search service's JSON response.</summary>
        [System.Runtime.Serialization.DataContract]
        private sealed class Response {
            /// <summary>
            /// JSON keys are mapped explicitly onto these properties; absent keys leave them null.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "display_name")]
            public string DisplayName { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "lat")]
            public string Latitude { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "lon")]
            public string Longitude { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "boundingbox")]
            public string[] BoundingBox { get; set; }
        }

    }

    /// <summary>
    /// Wraps HTTP status failures, unreachable service and timeouts; the inner exception is null
    /// for status failures.
    /// </summary>
    public sealed class PlaceSearchException : Exception {
        public PlaceSearchException(string message, Exception? inner = null) : base(message, inner) {
        }
    }
}
