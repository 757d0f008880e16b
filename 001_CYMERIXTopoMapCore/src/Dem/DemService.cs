using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Diagnostics;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// The downloaded DEM tile plus context.
    /// </summary>
    public sealed class DemFile
    {
        public DemFile(string path, DemSource source, GeoBounds requestedBounds, bool fromCache)
        {
            Path = path;
            Source = source;
            RequestedBounds = requestedBounds;
            FromCache = fromCache;
        }

        public string Path { get; }
        public DemSource Source { get; }
        public GeoBounds RequestedBounds { get; }
        public bool FromCache { get; }
    }

    /// <summary>
    /// Finds DEM in the cache or downloads it (directly or from OpenTopography) and records metadata.
    /// Offline once downloaded.
    /// </summary>
    public sealed class DemRepository
    {
        private readonly OpenTopographyClient _client;
        private readonly DemCache _cache;

        /// <summary>
        /// Direct paths don't call OpenTopography (no key needed); used for sources that
        /// offer direct tile downloads.
        /// </summary>
        private readonly DirectDemClient _direct;

        /// <summary>A shared instance for the direct paths when none is passed (lazy):
        /// one DirectDemClient (HttpClient) across the whole process, not one HttpClient per
        /// manager.</summary>
        private static readonly Lazy<DirectDemClient> SharedDirect =
            new Lazy<DirectDemClient>(() => new DirectDemClient());

        public DemRepository(OpenTopographyClient client, DemCache cache, DirectDemClient direct = null)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
            _direct = direct;
        }

        /// <summary>
        /// Get a DEM for an area: from cache if available; otherwise download.
        /// </summary>
        public async Task<DemFile> GetAsync(
            DemSource source,
            GeoBounds area,
            string apiKey,
            IProgress<DownloadProgress> progress = null,
            CancellationToken cancellationToken = default)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (area == null)
            {
                throw new ArgumentNullException(nameof(area));
            }
            // Partial coverage is allowed through; only an area wholly outside the source is
            // rejected.
            if (source.CheckCoverage(area) == CoverageStatus.Outside)
            {
                throw new OpenTopographyException(OpenTopographyErrorKind.NoData,
                    "Seçili alan " + source.Name + " kapsamı dışında.");
            }

            // The API/cache is for seamless tile composition (epsilon margin); the grid is later trimmed to the exact selection (layout.Bounds) by CropToBounds.
            GeoBounds queryArea = source.ExpandForDownload(area, 3);

            string path;
            if (_cache.TryGet(source.Code, queryArea, out path))
            {
                return new DemFile(path, source, queryArea, true);
            }

            // The folder must exist before the download writes into it.
            Directory.CreateDirectory(_cache.Folder);
            path = _cache.GetFilePath(source.Code, queryArea);
            string provider = await DownloadFileAsync(source, queryArea, apiKey, path, progress, cancellationToken)
                .ConfigureAwait(false);

            // Metadata is written only after a successful download; a failed download leaves no
            // sidecar.
            _cache.SaveMetadata(path, new DemCacheEntry
            {
                DemType = source.Code,
                South = queryArea.South,
                West = queryArea.West,
                North = queryArea.North,
                East = queryArea.East,
                DownloadedUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                SizeBytes = new FileInfo(path).Length,
				Provider = provider
            });
            return new DemFile(path, source, queryArea, false);
        }

        /// <summary>
        /// Downloads the tile to the path and returns the provider's name. A failed direct download
        /// falls back to OpenTopography when the source is offered there and an API key is given.
        /// </summary>
        private async Task<string> DownloadFileAsync(
            DemSource source,
            GeoBounds area,
            string apiKey,
            string path,
            IProgress<DownloadProgress> progress,
            CancellationToken cancellationToken)
        {
            if (source.Direct != null)
            {
                try
                {
                    // Direct path (STAC/S3): uses the shared instance, or the caller's.
                    await (_direct ?? SharedDirect.Value).DownloadAsync(source, area, path, progress, cancellationToken)
                        .ConfigureAwait(false);
                    return source.Direct.Provider;
                }
                catch (OpenTopographyException ex) when (ex.Kind != OpenTopographyErrorKind.NoData
                    && source.OnOpenTopography
                    && !string.IsNullOrWhiteSpace(apiKey))
                {
                    Log.Info("Doğrudan DEM indirme başarısız (" + source.Code + "), OpenTopography deneniyor: " + ex.Message);
                }
            }

            // Sources without a direct path always go through OpenTopography.
            await _client.DownloadAsync(source.Code, area, apiKey, path, progress, cancellationToken)
                .ConfigureAwait(false);
            return "OpenTopography";
        }
    }
}
