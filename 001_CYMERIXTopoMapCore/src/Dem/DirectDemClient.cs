using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Pobieranie NMT prosto z dostawcy, bez pośrednictwa OpenTopography i bez
/// klucza API.
///
/// Źródła udostępniają pliki kafelkami, więc pobranie to zawsze
/// <b>złożenie</b> kafelków przykrywających obszar w jedną mozaikę.
/// </summary>
public sealed class DirectDemClient : IDisposable
{
    /// <summary>
    /// Owned only when this class created it; an injected client is never disposed here.
    /// </summary>
    private readonly HttpClient _http;
    private readonly bool _disposeHttp;

    /// <summary>Samodzielny użytek — klient HTTP tworzony i zwalniany wewnątrz.</summary>
    public DirectDemClient() : this(CreateHttpClient(), disposeHttp: true) { }

    /// <summary>Wstrzyknięcie klienta HTTP, np. w testach.</summary>
    public DirectDemClient(HttpClient http) : this(http, disposeHttp: false) { }

    private DirectDemClient(HttpClient http, bool disposeHttp)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
        _disposeHttp = disposeHttp;
    }

    /// <summary>
    /// Pobiera wszystkie kafelki zbioru przykrywające obszar, składa je w
    /// jedną mozaikę i zapisuje jako GeoTIFF.
    /// </summary>
    public Task DownloadAsync(
        DemSource source,
        GeoBounds bounds,
        string destinationPath,
        IProgress<DownloadProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        if (source?.Direct is null)
            throw new ArgumentException(Res.DemSourceNeedsApiKey, nameof(source));
        if (bounds is null)
            throw new ArgumentNullException(nameof(bounds));

        // The synchronous download runs on the thread pool. Cancelling the token before it starts
        // gives a cancelled task.
        return Task.Run(
            () => Download(source, bounds, destinationPath, progress, cancellationToken),
            cancellationToken);
    }

    private void Download(
        DemSource source,
        GeoBounds bounds,
        string destinationPath,
        IProgress<DownloadProgress>? progress,
        CancellationToken cancellationToken)
    {
        List<ElevationGrid> tiles = new List<ElevationGrid>();
        long received = 0;

        // Tiles are fetched and read one at a time, so progress grows in step across tiles.
        foreach (Uri tile in source.Direct!.TilesFor(bounds))
        {
            cancellationToken.ThrowIfCancellationRequested();

            LocalBuffer? buffer =
                LocalBuffer.Fetch(_http, tile, source.Name, cancellationToken);

            // Kafelek, którego dostawca nie ma (np. sam ocean), jest pomijany bez zgłoszenia.
            if (buffer is null)
                continue;

            // A copy of the running total made for the closure, so progress reports keep this
            // tile's starting offset.
            long tileStart = received;
            buffer.SetProgressHandler(x => progress?.Report(
                new DownloadProgress(tileStart + x, null)));

            ElevationGrid? tileGrid;
            try
            {
                // Only the part inside the bounds is read, and the buffer's prefetch ranges are
                // passed along.
                tileGrid = GeoTiffReader.Read(buffer, Path.GetFileName(tile.AbsolutePath), bounds, buffer.PrefetchRanges);
            }
            catch (Exception ex) when (ex is AggregateException || buffer.Error is not null)
            {
                // When the buffer has no error, a single inner exception is rethrown unwrapped. A
                // buffer error takes priority over the exception from the reader: it is thrown below.
                if (buffer.Error is null)
                    throw ((AggregateException)ex).InnerExceptions.Count == 1 ? ex.InnerException! : ex;
                tileGrid = null;
            }

            if (buffer.Error is not null)
            {
                // Cancellation is passed on unchanged so that callers see a cancellation, not a
                // server error.
                if (buffer.Error is OperationCanceledException)
                    throw buffer.Error;
                throw buffer.Error as OpenTopographyException
                    ?? new OpenTopographyException(OpenTopographyErrorKind.ServerError,
                        Res.DemTileDownloadFailed + source.Name + Res.DemTileFrom + tile.Host
                        + Res.DemTileFailed + buffer.Error.Message, null, buffer.Error);
            }

            // Uzupełnienie kodu EPSG wysokości, gdy kafelek go nie zawiera.
            if (source.VerticalEpsg > 0 && tileGrid != null && tileGrid.VerticalCrsEpsg is null)
                tileGrid.VerticalCrsEpsg = source.VerticalEpsg;

            // Counted after the tile is read, so the next tile's progress starts after this one.
            received += buffer.Length;

            if (tileGrid != null)
                tiles.Add(tileGrid);
        }

        // Null tile grids are left out. A missing mosaic and one made only of NaN cells both give
        // EmptyResult.
        ElevationGrid? merged = tiles.Count > 0 ? DemMosaic.Combine(tiles) : null;

        if (merged == null || merged.Statistics.ValidCount == 0)
            throw new OpenTopographyException(OpenTopographyErrorKind.EmptyResult,
                source.Name + Res.DemNoCoverageInArea, null, null);

        // The file is written under a temporary name first, so a failed write never leaves a
        // half-written destination file.
        string partialPath = destinationPath + Res.PartialSuffix;
        try
        {
            GeoTiffWriter.Write(merged, partialPath);

            // Plik docelowy zastępowany dopiero po pełnym zapisie.
            if (File.Exists(destinationPath))
                File.Delete(destinationPath);
            // The existing file is deleted first because File.Move on .NET Standard 2.0 will not
            // overwrite.
            File.Move(partialPath, destinationPath);
        }
        catch
        {
            // Pozostałości nieudanego zapisu są usuwane.
            try { File.Delete(partialPath); } catch (IOException) { }
            // Cleanup errors other than IOException would replace the original exception.
            throw;
        }
    }

    private static HttpClient CreateHttpClient()
    {
        // Each request times out after 60 s instead of the HttpClient default.
        HttpClient client = new HttpClient(new ServiceRedirect()) { Timeout = TimeSpan.FromSeconds(60) };
        // The assembly version in three parts is added to the User-Agent, with a fallback when
        // there is none.
        string version = typeof(DirectDemClient).Assembly.GetName().Version?.ToString(3) ?? Res.VersionFallback;
        client.DefaultRequestHeaders.UserAgent.ParseAdd(
            Web.UserAgent + version);
        return client;
    }

    public void Dispose()
    {
        if (_disposeHttp)
            _http.Dispose();
    }
}
