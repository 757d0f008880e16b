using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Diagnostics;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Context
{
    /// <summary>
    /// OpenStreetMap data over the public Overpass servers: buildings with their height (from the
    /// tags, else estimated) and the road network. ODbL: "© OpenStreetMap contributors"; the
    /// Overpass instances are a shared service with a quota.
    /// </summary>
    public sealed class OsmContextClient : IDisposable
    {
        public const string Attribution = "© colaboradores de OpenStreetMap (ODbL)";
        public const double MaxAreaKm2 = 25;

        // Several Overpass instances with failover: one is down regularly.
        public static readonly string[] Mirrors =
        {
            "https://overpass-api.de/api/interpreter",
            "https://overpass.kumi.systems/api/interpreter",
            "https://overpass.openstreetmap.fr/api/interpreter",
            "https://lz4.overpass-api.de/api/interpreter",
            "https://z.overpass-api.de/api/interpreter",
        };

        /// <summary>Margin (metres) around the drawn tiles to query the roads — enough that every road
        /// reaching the drawing comes back (it's clipped afterwards).</summary>
        public const double RoadMargin = 40;

        private readonly HttpClient http;
        private readonly bool ownsHttp;
        private readonly string cacheFolder;
        private static readonly TimeSpan CacheMaxAge = TimeSpan.FromDays(14);

        public OsmContextClient() : this(CreateHttpClient(), true, Path.Combine(AppPaths.CacheFolder, "overpass")) { }

        public OsmContextClient(HttpClient http, string cacheFolder) : this(http, false, cacheFolder) { }

        private OsmContextClient(HttpClient http, bool ownsHttp, string cacheFolder)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
            this.ownsHttp = ownsHttp;
            this.cacheFolder = cacheFolder;
        }

        public async Task<OsmContext> GetContextAsync(
            GeoBounds bounds, double estimatedHeight, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (bounds == null)
            {
                throw new ArgumentNullException(nameof(bounds));
            }
            // AreaHectares / 100 gives km². For example, 2,500 ha is 25 km², which is still
            // allowed, because only areas strictly above MaxAreaKm2 are rejected.
            var areaKm2 = bounds.GetMetrics().AreaHectares / 100;
            if (areaKm2 > MaxAreaKm2)
            {
                throw new OsmException(string.Format(CultureInfo.InvariantCulture,
                    "La zona pedida es de {0:F0} km² y Overpass no da abasto (>{1:F0} km²): los edificios y las calles hay que buscarlos por ventanas de 25 km² como mucho.",
                    areaKm2, MaxAreaKm2), null);
            }
            var query = BuildQuery(bounds);
            // Either a fresh cache file or the network supplies the body. The cache is checked
            // first, so an unexpired entry never touches the servers.
            var body = GetCached(query) ?? await ExecuteAsync(query, cancellationToken).ConfigureAwait(false);
            // Parsing happens before StoreCached, so a body that fails to parse throws here and is
            // never written to the cache.
            var context = Parse(body, estimatedHeight);
            // StoreCached leaves an existing file untouched, so a cache hit is not rewritten and
            // keeps its original write time for the age check.
            StoreCached(query, body);
            return context;
        }

        /// <summary>The response, cached on disk per query: the Overpass servers are shared, and
        /// reruns are common. Expired entries are silently refetched.</summary>
        private string GetCached(string query)
        {
            var path = CachePath(query);
            try
            {
                // Age is measured from the file's last write time. An entry older than CacheMaxAge
                // (14 days) counts as a miss.
                if (path != null && File.Exists(path) && DateTime.UtcNow - File.GetLastWriteTimeUtc(path) < CacheMaxAge)
                {
                    return File.ReadAllText(path, Encoding.UTF8);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            // Read errors and denied access are treated as a miss, so the query goes to the
            // network instead of failing.
            return null;
        }

        private void StoreCached(string query, string body)
        {
            var path = CachePath(query);
            if (path == null || File.Exists(path))
            {
                return;
            }
            try
            {
                // The folder is created lazily on the first write. Failures here or in the write
                // are ignored, and the result is still returned.
                Directory.CreateDirectory(cacheFolder);
                File.WriteAllText(path, body, Encoding.UTF8);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        private static HttpClient CreateHttpClient()
        {
            // Deflate/gzip are worth it: the buildings come in sizeable JSON blobs.
            var client = new HttpClient(new ServiceRedirect(new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            }));
            // The server is told to give up at 90 s; the client waits some more for the response to
            // travel.
            client.Timeout = TimeSpan.FromSeconds(100);
            // ToString(3) keeps major.minor.build, e.g. "1.2.3". The fallback is used when the
            // assembly has no version. Request headers must be ASCII, so the comment has no accents.
            var version = typeof(OsmContextClient).Assembly.GetName().Version?.ToString(3) ?? "3";
            client.DefaultRequestHeaders.UserAgent.ParseAdd("CYMERIX-TopoMap/" + version + " (mapas topograficos; contacto@mapas.example)");
            return client;
        }

        public void Dispose()
        {
            // Only a client created by the parameterless constructor is disposed. An injected
            // HttpClient stays owned by the caller.
            if (ownsHttp)
            {
                http.Dispose();
            }
        }

        /// <summary>
        /// The query in two halves — buildings with their tags, then the road line strings.
        /// </summary>
        internal static string BuildQuery(GeoBounds bounds)
        {
            var buildings = Box(bounds.South, bounds.West, bounds.North, bounds.East);
            // The roads are fetched over more than the drawn tiles: the drawing is clipped to those
            // anyway.
            var deg = RoadMargin / 110574d;
            // A degree of longitude shrinks with cos(latitude). At 40° it spans 111320 × 0.766 ≈
            // 85,276 m, so the margin is 40 / 85276 ≈ 0.000469°.
            var deglon = RoadMargin / (111320d * Math.Cos(bounds.Center.Latitude * Math.PI / 180));
            var roadBox = Box(bounds.South - deg, bounds.West - deglon, bounds.North + deg, bounds.East + deglon);
            // The query asks for two outputs in order: the building union with its own "out", then
            // the roads over the wider box. Overpass's own 90 s timeout stays under the 100 s
            // client timeout.
            return "[out:json][timeout:90];" +
                   "(way[\"building\"]" + buildings + ";" +
                   "relation[\"building\"]" + buildings + ");" +
                   "out geom tags;" +
                   "way[\"highway\"~\"^(motorway|trunk|primary|secondary|tertiary|unclassified|residential)$\"]" + roadBox + ";" +
                   "out geom tags;";
        }

        private static string Box(double south, double west, double north, double east)
        {
            // Invariant culture keeps the decimal point. A comma-decimal culture would split each
            // coordinate and break the bbox.
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", south, west, north, east);
        }

        /// <summary>Tries each mirror over two rounds. A mirror is retired only on a TLS failure
        /// (certificate, secure channel); HTTP errors, Overpass's own error remarks and timeouts are
        /// retried in the next round.</summary>
        private async Task<string> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            // Keyed by host, so a later round overwrites the earlier failure for the same server.
            // Only the last reason per host is reported.
            var failures = new Dictionary<string, string>();
            // Mirrors rejected by TLS are excluded from the next round: that failure is permanent.
            var dead = new HashSet<string>();
            // Round 1 at a tight timeout, round 2 more generous, against a server that is busy.
            for (var round = 0; round < 2; round++)
            {
                // Per-attempt limits: 60 s, then 95 s. With the owned client both stay under its
                // 100 s timeout, so this limit triggers first.
                var timeout = round == 0 ? TimeSpan.FromSeconds(60) : TimeSpan.FromSeconds(95);
                foreach (var mirror in Mirrors)
                {
                    // Caller cancellation is checked before every mirror, so it stops the loop
                    // even between failed attempts.
                    cancellationToken.ThrowIfCancellationRequested();
                    if (dead.Contains(mirror))
                    {
                        continue;
                    }
                    // Scheme plus host, used only to label failures in the log and the error
                    // message.
                    var host = new Uri(mirror).GetLeftPart(UriPartial.Authority);
                    try
                    {
                        using (var attempt = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                        using (var form = new FormUrlEncodedContent(new[]
                               {
                                   new KeyValuePair<string, string>("data", query)
                               }))
                        {
                            // The linked source cancels on either the caller's token or this
                            // attempt's timeout.
                            attempt.CancelAfter(timeout);
                            var response = await http.PostAsync(mirror, form, attempt.Token).ConfigureAwait(false);
                            using (response)
                            {
                                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                // The remark is read even on non-2xx responses, so the failure
                                // text can show why the server gave up.
                                var remark = Remark(body);
                                // Overpass answers HTTP 200 with its JSON "remark" when the query runs
                                // past its own timeout, and a server may answer with a page that isn't
                                // JSON at all. Both are failures.
                                if (response.IsSuccessStatusCode && body.TrimStart().StartsWith("{", StringComparison.Ordinal) && remark == null)
                                {
                                    if (failures.Count > 0)
                                    {
                                        Log.Info("contexto OSM servido por " + host + ": " + Describe(failures));
                                    }
                                    return body;
                                }
                                // Only a 2xx response that is not accepted includes a body excerpt
                                // of up to 120 characters, for non-JSON pages. Other statuses
                                // record just the code or the remark.
                                failures[host] = "HTTP " + (int)response.StatusCode +
                                    (remark != null ? ": " + remark : response.IsSuccessStatusCode ? ": " + body.Substring(0, Math.Min(120, body.Length)) : string.Empty);
                            }
                        }
                    }
                    catch (HttpRequestException ex)
                    {
                        // A certificate or TLS failure rules this host out for good.
                        failures[host] = ex.InnerException?.Message ?? ex.Message;
                        // Only these two inner exceptions retire a mirror. DNS, reset and other
                        // HTTP failures are retried in the next round.
                        if (ex.InnerException is AuthenticationException ||
                            ex.InnerException is WebException web && web.Status == WebExceptionStatus.SecureChannelFailure)
                        {
                            dead.Add(mirror);
                        }
                    }
                    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                    {
                        // The reported seconds come from the limit of the round that failed: 60 or
                        // 95.
                        failures[host] = "sin respuesta en " + timeout.TotalSeconds + " s";
                    }
                }
                // A short beat between rounds gives the servers a chance to catch up.
                await Task.Delay(TimeSpan.FromSeconds(3), cancellationToken).ConfigureAwait(false);
            }
            // This is reached only after both rounds fail on every mirror that has not been
            // retired.
            Log.Info("Overpass no responde: " + Describe(failures));
            throw new OsmException("Ningún proveedor de OpenStreetMap respondió (" + Describe(failures) + ") aun esperando formados de hasta ~8 min: hped@dgc mantiene una copia autorizada de las métricas de los edificios al menos en Valencia, y Catastro trae el resto si se descargan los buildings.gml provinciales a data/context/.", null);
        }

        private static string Describe(Dictionary<string, string> failures)
        {
            return string.Join("; ", failures.Select(f => f.Key + " → " + f.Value));
        }

        /// <summary>
        /// Overpass's own error marker, if the body is one: a "remark" on the result object that
        /// mentions an error.
        /// </summary>
        internal static string Remark(string body)
        {
            // An empty body counts as an error remark, so it is never accepted as a result.
            if (string.IsNullOrEmpty(body))
            {
                return "respuesta vacía";
            }
            // The last occurrence is used because Overpass writes the remark after the elements.
            // An earlier match could be text inside a tag.
            var at = body.LastIndexOf("\"remark\":", StringComparison.Ordinal);
            if (at < 0)
            {
                return null;
            }
            // A window of up to 160 characters from the key, clipped at the end of the body. A
            // remark that does not mention "error" in that window is not a failure.
            var tail = body.Substring(at, Math.Min(160, body.Length - at));
            if (tail.IndexOf("runtime error", StringComparison.OrdinalIgnoreCase) < 0 &&
                tail.IndexOf("error", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return null;
            }
            return "el servidor abortó la consulta (timeout/error de tiempo de ejecución) — repítelo";
        }

        [DataContract]
        private sealed class OverpassResult
        {
            [DataMember(Name = "elements")] public OverpassElement[] Elements { get; set; }
            [DataMember(Name = "remark")] public string Remark { get; set; }
        }

        [DataContract]
        private sealed class OverpassElement
        {
            [DataMember(Name = "type")] public string Type { get; set; }
            [DataMember(Name = "id")] public long Id { get; set; }
            [DataMember(Name = "tags")] public Dictionary<string, string> Tags { get; set; }
            [DataMember(Name = "geometry")] public OverpassNode[] Geometry { get; set; }
            [DataMember(Name = "members")] public OverpassMember[] Members { get; set; }
        }

        [DataContract]
        private sealed class OverpassMember
        {
            [DataMember(Name = "type")] public string Type { get; set; }
            [DataMember(Name = "role")] public string Role { get; set; }
            [DataMember(Name = "geometry")] public OverpassNode[] Geometry { get; set; }
        }

        [DataContract]
        private sealed class OverpassNode
        {
            [DataMember(Name = "lat")] public double Latitude { get; set; }
            [DataMember(Name = "lon")] public double Longitude { get; set; }
        }

        /// <summary>
        /// Buildings AND roads from an Overpass result. Buildings: a way contributes its ring; a
        /// relation (buildings mapped as multipolygons) its outer rings with holes assigned by
        /// containment. Roads: every way tagged as a highway, classified by <see cref="RoadRules"/>.
        /// </summary>
        internal static OsmContext Parse(string json, double estimatedHeight)
        {
            OverpassResult result;
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(OverpassResult),
                    new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json ?? string.Empty)))
                {
                    // A null result (for example the literal null) falls through to an empty
                    // context, not an exception.
                    result = serializer.ReadObject(stream) as OverpassResult;
                }
            }
            catch (SerializationException ex)
            {
                throw new OsmException("Respuesta de Overpass ilegible.", ex);
            }
            // A second check after deserialization covers an error remark the text scan can miss,
            // including bodies read back from the cache.
            if (result?.Remark != null && result.Remark.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                throw new OsmException("Overpass abortó la consulta (timeout o área demasiado grande).", null);
            }
            var buildings = new List<BuildingFootprint>();
            var roads = new List<RoadLine>();
            foreach (var element in result?.Elements ?? Array.Empty<OverpassElement>())
            {
                // Anything without a building tag can only become a road, and only a way tagged
                // highway. Everything else is skipped.
                if (element.Tags == null || !element.Tags.ContainsKey("building"))
                {
                    if (element.Type == "way" && element.Tags != null && element.Tags.ContainsKey("highway"))
                    {
                        var road = RoadRules.Classify("OSM-" + element.Id.ToString(CultureInfo.InvariantCulture),
                            element.Tags, ParseOne(element.Geometry));
                        if (road != null)
                        {
                            roads.Add(road);
                        }
                    }
                    continue;
                }
                List<List<GeoPoint>> outers, holes;
                if (element.Type == "way")
                {
                    outers = Rings(new[] { ParseOne(element.Geometry) });
                    holes = new List<List<GeoPoint>>();
                }
                else if (element.Type == "relation" && element.Members != null)
                {
                    // Every member way whose role is not "inner" counts as outer, including an
                    // empty role. Node members are ignored.
                    outers = Rings(element.Members.Where(m => m.Type == "way" && m.Role != "inner").Select(m => ParseOne(m.Geometry)));
                    holes = Rings(element.Members.Where(m => m.Type == "way" && m.Role == "inner").Select(m => ParseOne(m.Geometry)));
                }
                else
                {
                    continue;
                }
                var heights = BuildingHeights.FromTags(element.Tags, estimatedHeight);
                var height = heights.Item1;
                var heightSource = heights.Item2;
                // Height, its source and the level count all come from BuildingHeights.FromTags.
                // estimatedHeight is passed to it for when the tags give no height.
                int? levels = heights.Item3;
                var name = element.Tags != null && element.Tags.TryGetValue("name", out var osmName) ? osmName : null;
                var part = 0;
                // Rings with fewer than 3 points cannot enclose an area and are skipped.
                foreach (var ring in outers.Where(r => r.Count >= 3))
                {
                    buildings.Add(new BuildingFootprint
                    {
                        Id = element.Type + "-" + element.Id.ToString(CultureInfo.InvariantCulture) + (outers.Count > 1 ? "-" + (++part).ToString(CultureInfo.InvariantCulture) : string.Empty),
                        Name = name,
                        Outer = ring,
                        Holes = holes.Where(h => h.Count >= 3 && Contains(ring, h[0])).Cast<IReadOnlyList<GeoPoint>>().ToList(),
                        Height = height,
                        Source = heightSource,
                        Levels = levels
                    });
                }
            }
            return new OsmContext { Buildings = buildings, Roads = roads };
        }

        /// <summary>
        /// Returns an empty list for null geometry, so callers never see null.
        /// </summary>
        private static List<GeoPoint> ParseOne(OverpassNode[] nodes)
        {
            var points = new List<GeoPoint>();
            foreach (var node in nodes ?? Array.Empty<OverpassNode>())
            {
                if (node == null)
                {
                    continue;
                }
                var point = new GeoPoint(node.Latitude, node.Longitude);
                // Consecutive duplicate points (within the 1e-9° tolerance of Same) are collapsed.
                if (points.Count == 0 || !Same(points[points.Count - 1], point))
                {
                    points.Add(point);
                }
            }
            return points;
        }

        /// <summary>Closed rings out of way fragments: ways sharing endpoints are stitched end to end
        /// (reversed where needed); anything that doesn't come back closed is dropped.</summary>
        internal static List<List<GeoPoint>> Rings(IEnumerable<List<GeoPoint>> rings)
        {
            // The fragments are copied so that stitching with AddRange does not mutate the
            // caller's lists. Fragments with fewer than 2 points can't be stitched and are
            // discarded.
            var open = new List<List<GeoPoint>>(rings.Where(r => r.Count >= 2).Select(r => new List<GeoPoint>(r)));
            var closed = new List<List<GeoPoint>>();
            while (open.Count > 0)
            {
                var ring = open[0];
                open.RemoveAt(0);
                var grew = true;
                // The ring is extended until it closes or a full pass over the remaining fragments
                // finds no match. Each pass consumes at most one fragment.
                while (!Same(ring[0], ring[ring.Count - 1]) && grew)
                {
                    grew = false;
                    for (var i = 0; i < open.Count; i++)
                    {
                        var next = open[i];
                        if (Same(ring[ring.Count - 1], next[0]))
                        {
                            // Skip(1) drops the node shared with the current end, so it is not
                            // duplicated.
                            ring.AddRange(next.Skip(1));
                        }
                        else if (Same(ring[ring.Count - 1], next[next.Count - 1]))
                        {
                            // The fragment is matched at its far end, so it is appended reversed.
                            ring.AddRange(Enumerable.Reverse(next).Skip(1));
                        }
                        else
                        {
                            continue;
                        }
                        open.RemoveAt(i);
                        grew = true;
                        break;
                    }
                }
                // A ring that never closed is discarded here, along with the fragments already
                // merged into it.
                if (Same(ring[0], ring[ring.Count - 1]))
                {
                    ring.RemoveAt(ring.Count - 1); // Overpass repeats the closing node
                    closed.Add(ring);
                }
            }
            return closed;
        }

        private static bool Contains(List<GeoPoint> ring, GeoPoint point)
        {
            // Ray casting on lat/lon — buildings are small enough for that to be exact enough.
            var inside = false;
            // j trails i by one, so the first edge runs from the last vertex back to the first,
            // closing the ring implicitly.
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                // The first condition guarantees the two latitudes differ, so the division below
                // never divides by zero.
                if ((ring[i].Latitude > point.Latitude) != (ring[j].Latitude > point.Latitude) &&
                    point.Longitude < (ring[j].Longitude - ring[i].Longitude) * (point.Latitude - ring[i].Latitude)
                        / (ring[j].Latitude - ring[i].Latitude) + ring[i].Longitude)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static bool Same(GeoPoint a, GeoPoint b)
        {
            // 1e-9° is roughly 0.1 mm on the ground, enough to treat shared OSM nodes as equal.
            return Math.Abs(a.Latitude - b.Latitude) < 1e-9 && Math.Abs(a.Longitude - b.Longitude) < 1e-9;
        }

        private string CachePath(string query)
        {
            // Without a cache folder, caching is disabled: both read and write see a null path.
            if (string.IsNullOrEmpty(cacheFolder))
            {
                return null;
            }
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(query));
                // The file name is the hex SHA-1 of the full query text (40 characters). Any
                // change to the bounds or the query wording produces a different cache entry.
                return Path.Combine(cacheFolder, BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant() + ".json");
            }
        }
    }
}
