/*
 * Checks elevation tile handling: USGS tile naming for a bounding box, DemCache sizing and
 * clearing, and the two HTTP download paths, DirectDemClient and RemoteDemStream. The downloads
 * run against in-process HttpMessageHandler fakes, so no network is used. RangeServer answers
 * byte-range requests or a fixed failure status, and DroppingServer cuts the body partway.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class DemTileTests
    {
        [Fact]
        public void UsgsTileNamesCarryTheTopEdgeLatitudeAndTheWestEdgeLongitude()
        {
            // Joins the last two URL segments, the tile folder (with its trailing slash) and the
            // file name.
            string[] Names(GeoBounds b) => new UsgsTiles().TilesFor(b).Select(u => u.Segments[u.Segments.Length - 2] + u.Segments.Last()).ToArray();

            // 40.2 to 40.8 lies in the degree whose top edge is 41°N. -105.5 to -104.5 straddles
            // two degrees with west edges 106°W and 105°W, giving two tiles, west first.
            Assert.Equal(new[] { "n41w106/USGS_13_n41w106.tif", "n41w105/USGS_13_n41w105.tif" },
                Names(new GeoBounds(40.2, -105.5, 40.8, -104.5)));
            // Southern tiles are still named by their top edge: -12.5 to -12.1 lies below 12°S, so
            // s12. Longitudes take three digits, e005.
            Assert.Equal(new[] { "s12e005/USGS_13_s12e005.tif" }, Names(new GeoBounds(-12.5, 5.2, -12.1, 5.7)));
        }

        [Fact]
        public void CacheCountsAndClearsTifAndDtedTilesButNotTheirMetadata()
        {
            string folder = PipelineTests.TempFolder();
            // Writes a zero-filled file of the given length, creating its folder first.
            void Put(string name, int length) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, name))); File.WriteAllBytes(Path.Combine(folder, name), new byte[length]); }
            // The sizes are distinct so the sum shows which files counted: the tif, dt1, dt2 and
            // the tif under offline-dem make 26, and the 13-byte .json is left out.
            Put("a.tif", 3); Put("b.dt1", 5); Put("c.dt2", 7); Put(Path.Combine("offline-dem", "d.tif"), 11); Put("a.tif.json", 13);
            var cache = new DemCache(folder);

            Assert.Equal(3 + 5 + 7 + 11, cache.DownloadsSize());
            // ClearDownloads returns the bytes it removed and leaves only the metadata file.
            Assert.Equal(3 + 5 + 7 + 11, cache.ClearDownloads());
            Assert.Equal(new[] { "a.tif.json" }, Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(Path.GetFileName));
        }

        /// <summary>Serves <c>file</c> by byte ranges, or answers every request with <c>status</c>.</summary>
        private sealed class RangeServer : HttpMessageHandler
        {
            public byte[] File;
            public HttpStatusCode Status = HttpStatusCode.PartialContent;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                // Any status other than 206 is returned at once with a small fixed body.
                if (Status != HttpStatusCode.PartialContent)
                    return Task.FromResult(new HttpResponseMessage(Status) { Content = new ByteArrayContent(new byte[] { 60, 104, 49, 62 }) });
                // Exactly one range is expected; Single throws otherwise. The end is clamped to
                // the last byte, and Content-Range carries the full file length.
                RangeItemHeaderValue range = request.Headers.Range.Ranges.Single();
                long from = range.From.Value, to = Math.Min(range.To.Value, File.Length - 1);
                var content = new ByteArrayContent(File, (int)from, (int)(to - from + 1));
                content.Headers.ContentRange = new ContentRangeHeaderValue(from, to, File.Length);
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.PartialContent) { Content = content });
            }
        }

        /// <summary>Serves the first half of <c>file</c> for any tile, then drops the connection.</summary>
        private sealed class DroppingServer : HttpMessageHandler
        {
            public byte[] File;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
                => Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(new DroppingStream(File)) });
        }

        private sealed class DroppingStream : MemoryStream
        {
            /// <summary>
            /// Only the first half of the file is available. Once it is used up, Read throws
            /// instead of returning 0, mimicking a dropped connection.
            /// </summary>
            public DroppingStream(byte[] file) : base(file, 0, file.Length / 2) { }
            public override int Read(byte[] buffer, int offset, int count) =>
                base.Read(buffer, offset, count) is int n && n > 0 ? n : throw new IOException("connection dropped");
        }

        [Fact]
        public async Task DirectTileCutOffMidDownloadReportsTheBrokenDownload()
        {
            string folder = PipelineTests.TempFolder();
            // WriteCone writes a DEM into the folder and returns its path; those bytes are what
            // the fake serves.
            var server = new DroppingServer { File = File.ReadAllBytes(PipelineTests.WriteCone(folder)) };

            // The IOException from the cut stream is expected to surface as an
            // OpenTopographyException of kind ServerError, with the IOException kept as
            // InnerException.
            var error = await Assert.ThrowsAsync<OpenTopographyException>(() => new DirectDemClient(new HttpClient(server))
                .DownloadAsync(DemCatalog.Find("CopernicusWorldDEM-30"), new GeoBounds(40.40, -3.74, 40.44, -3.70), Path.Combine(folder, "dem.tif")));
            Assert.Equal(OpenTopographyErrorKind.ServerError, error.Kind);
            Assert.IsType<IOException>(error.InnerException);
        }

        [Fact]
        public void RemoteStreamReadsServedRangesAndRefusesAFailedRangedReply()
        {
            // 150000 bytes cycling through 0 to 250; the prime cycle length makes a misplaced
            // offset read different bytes.
            var file = Enumerable.Range(0, 150000).Select(i => (byte)(i % 251)).ToArray();
            var server = new RangeServer { File = file };
            var uri = new Uri("http://dem.test/tile.tif");

            RemoteDemStream stream = RemoteDemStream.TryOpen(new HttpClient(server), uri, "test", CancellationToken.None);
            var buffer = new byte[100];
            // Seeking to 140000 and reading 100 bytes needs a range starting there. The comparison
            // below checks the bytes came from that offset.
            stream.Seek(null, 140000, SeekOrigin.Begin);
            Assert.Equal(file.Length, stream.Size(null));
            Assert.Equal(100, stream.Read(null, buffer, 0, 100));
            Assert.Equal(file.Skip(140000).Take(100), buffer);

            // Once the fake answers 404, opening is expected to throw WebException instead of
            // yielding a stream.
            server.Status = HttpStatusCode.NotFound;
            Assert.Throws<WebException>(() => RemoteDemStream.TryOpen(new HttpClient(server), uri, "test", CancellationToken.None));
        }
    }
}
