/*
 * Runs the download paths of the core library against local web services whose address comes from
 * ServiceRedirect.EnvironmentVariable. These cover a DEM fetched through the OpenTopography
 * client, DEMs built from direct tiles with one tile missing, building and road context, place
 * search and the update feed. Each pipeline run gets its own cache folder, so a result never comes
 * from an earlier run. The field initializer throws for each test when the variable is unset, so
 * absent services fail fast with instructions rather than as network errors.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Updates;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    /// <summary>
    /// The download jobs against the stand-in web services of stubs/WebServices, reached through
    /// CYMERIX_TOPOMAP_SERVICES. Its sea lies east of 0° off Valencia, of 75° W off Cape Hatteras
    /// and of 36° W off Natal; its OpenTopography key is <see cref="Key"/>.
    /// </summary>
    public class WebServiceTests
    {
        /// <summary>
        /// The API key the services accept. Any other key is refused with InvalidApiKey.
        /// </summary>
        private const string Key = "stand-in-opentopography-key";

        /// <summary>
        /// xUnit creates a new instance per test, so this check runs before every test in the
        /// class.
        /// </summary>
        private readonly string services = Environment.GetEnvironmentVariable(ServiceRedirect.EnvironmentVariable)
            ?? throw new InvalidOperationException(ServiceRedirect.EnvironmentVariable + " is not set: start the stand-in web " +
                "services (stubs/WebServices, see the README) and set it to their address, e.g. http://127.0.0.1:5087/.");

        /// <summary>The pipeline as the program joins it, with a cache of its own so nothing is kept between runs.</summary>
        private static Task<TopoResult> Run(string code, GeoBounds area, string apiKey = null) =>
            new TopoPipeline(new DemRepository(new OpenTopographyClient(), new DemCache(PipelineTests.TempFolder())))
                .RunAsync(new TopoRequest { Source = DemCatalog.Find(code), Area = area, ApiKey = apiKey });

        [Fact]
        public async Task OpenTopographyDemOfTheBoxRunsThroughThePipeline()
        {
            TopoResult result = await Run("FABDEM", new GeoBounds(39.45, -0.40, 39.48, -0.36), Key);

            GeoBounds asked = result.DemFile.RequestedBounds;
            ElevationGrid grid = result.SourceGrid;
            // The cache folder is new, so the DEM must have been downloaded.
            Assert.False(result.DemFile.FromCache);
            // Each edge of the returned grid, in the order south, west, north, east, must be
            // within one cell width of the requested box.
            Assert.Equal(new[] { asked.South, asked.West, asked.North, asked.East }, new[] { grid.South, grid.West, grid.North, grid.East },
                (a, b) => Math.Abs(a - b) <= grid.CellWidth);
            Assert.NotEmpty(result.Contours);
        }

        [Fact]
        public async Task UnknownApiKeyIsRefused()
        {
            var error = await Assert.ThrowsAsync<OpenTopographyException>(() => Run("FABDEM", new GeoBounds(39.45, -0.40, 39.48, -0.36), "not-a-key"));
            Assert.Equal(OpenTopographyErrorKind.InvalidApiKey, error.Kind);
        }

        /// <summary>Each box straddles a tile edge at its middle meridian; the tile east of it is sea and missing.</summary>
        [Theory]
        [InlineData("CopernicusWorldDEM-30", 39.45, -0.05, 39.48, 0.05)]
        [InlineData("USGS10m", 35.45, -75.04, 35.48, -74.96)]
        [InlineData("ANADEM", -5.08, -36.08, -5.02, -35.92)]
        public async Task DirectTilesMakeTheDemWithoutTheMissingSeaTile(string code, double south, double west, double north, double east)
        {
            // No API key is passed for these tile sources.
            TopoResult result = await Run(code, new GeoBounds(south, west, north, east));

            GeoBounds asked = result.DemFile.RequestedBounds;
            ElevationGrid grid = result.SourceGrid;
            // The east edge is expected at the box's middle meridian, since the tile beyond it is
            // missing. For the first case that is (-0.05 + 0.05) / 2 = 0. The other three edges
            // match the request.
            Assert.Equal(new[] { asked.South, asked.West, asked.North, (west + east) / 2 }, new[] { grid.South, grid.West, grid.North, grid.East },
                (a, b) => Math.Abs(a - b) <= grid.CellWidth);
            // Every cell holds data, so the missing tile was left out rather than filled with
            // no-data.
            Assert.Equal(grid.CellCount, grid.Statistics.ValidCount);
            Assert.NotEmpty(result.Contours);
        }

        [Fact]
        public async Task ContextOfTheBoxHoldsItsBuildingsAndRoads()
        {
            using var client = new OsmContextClient(new HttpClient(new ServiceRedirect()), PipelineTests.TempFolder());

            OsmContext context = await client.GetContextAsync(new GeoBounds(39.469, -0.378, 39.471, -0.375), 6);

            // Ids are sorted so the check does not depend on the order the service returns them
            // in.
            Assert.Equal(new[] { "relation-201", "way-101", "way-102" }, context.Buildings.Select(b => b.Id).OrderBy(i => i));
            Assert.Equal(12, context.Buildings.Single(b => b.Id == "way-101").Height);
            Assert.Single(context.Buildings.Single(b => b.Id == "relation-201").Holes);
            // The footway inside the box is not asked for, the road further off lies outside the box.
            Assert.Equal(new[] { "OSM-301", "OSM-302" }, context.Roads.Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public async Task PlaceSearchFindsThePlacesOfTheQueryAndNothingForAnUnknownName()
        {
            using var search = new PlaceSearch();

            // Exactly one place must match the query.
            PlaceResult hit = Assert.Single(await search.SearchAsync("madrid"));
            Assert.StartsWith("Madrid", hit.Name);
            Assert.True(hit.Extent.South < hit.Location.Latitude && hit.Location.Latitude < hit.Extent.North);
            Assert.True(hit.Extent.West < hit.Location.Longitude && hit.Location.Longitude < hit.Extent.East);
            Assert.Empty(await search.SearchAsync("Nowhere Village"));
        }

        [Fact]
        public async Task UpdateCheckFindsTheNewerVersion()
        {
            using var client = new UpdateClient();

            UpdateManifest manifest = await client.CheckAsync();

            Assert.NotNull(manifest);
            // The feed must offer a version newer than CurrentVersion.
            Assert.True(UpdateFeed.IsNewer(manifest.Version, UpdateFeed.CurrentVersion));
        }

        [Fact]
        public async Task BadlySignedFeedIsRefused()
        {
            // ServiceRedirect is pointed at the forged/ path of the services, so the feed URL
            // returns a feed whose signature does not verify.
            var http = new HttpClient(new ServiceRedirect(null, services + "forged/"));
            string feed = await http.GetStringAsync(UpdateFeed.FeedUrl);
            Assert.Equal(Strings.Default.BadSignatureMessage(), Assert.Throws<UpdateException>(() => UpdateFeed.Read(feed)).Message);

            using var client = new UpdateClient(http);
            // CheckAsync turns the refused feed into null rather than throwing.
            Assert.Null(await client.CheckAsync());
        }
    }
}
