/*
 * Exercises MapBridge's other page jobs: parsing pasted coordinates and KML files, describing a
 * local GeoTIFF, fetching surrounding buildings and roads, the update notice at init, window
 * placement, and API key and licence reporting. Replies are collected as in the bridge tests.
 * Created captures the create options. The context and update tests send HTTP through
 * ServiceRedirect to the address in an environment variable and fail fast when it is unset.
 * Process must come before context, and context before create, for the fetched buildings and roads
 * to reach the options.
 */
using System.Text.Json;
using CYMERIX.TopoMap.Core;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Settings;
using CYMERIX.TopoMap.Core.Updates;
using CYMERIX.TopoMap.UI.Creation;
using CYMERIX.TopoMap.UI.MapHost;
using Xunit;

namespace CYMERIX.TopoMap.UI.Tests;

/// <summary>
/// The page's coordinates, local file, context, update, window, API key and licence jobs through
/// MapBridge; context and update go to the stand-in web services (stubs/WebServices).
/// </summary>
public class MapPageJobTests
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "topomap-ui-tests", Guid.NewGuid().ToString("N"));
    private readonly List<JsonElement> posted = new();
    private CreateOptions? options;

    /// <summary>
    /// Throws with setup instructions rather than letting the HTTP tests fail on a connection
    /// error.
    /// </summary>
    private static string Services() => Environment.GetEnvironmentVariable(ServiceRedirect.EnvironmentVariable)
        ?? throw new InvalidOperationException(ServiceRedirect.EnvironmentVariable + " is not set: start the stand-in web " +
            "services (stubs/WebServices, see the README) and set it to their address, e.g. http://127.0.0.1:5087/.");

    /// <summary>
    /// Optional arguments let a test inject settings, an OSM context client or an update client.
    /// Otherwise the bridge gets an empty Revit context and default settings.
    /// </summary>
    private MapBridge Bridge(TopoSettings? settings = null, OsmContextClient? osm = null, UpdateClient? updates = null)
    {
        Directory.CreateDirectory(folder);
        var bridge = new MapBridge(new RevitContext(), json => posted.Add(JsonDocument.Parse(json).RootElement.Clone()),
            settings ?? new TopoSettings(), Path.Combine(folder, "settings.json"), Path.Combine(folder, "exports"), null, osm, updates);
        bridge.Created += (_, o) => options = o;
        return bridge;
    }

    private JsonElement Last(string type) => posted.Last(m => m.GetProperty("type").GetString() == type);

    /// <summary>
    /// Numbers rows from 1 and puts each text in field "a", the shape the coords message expects.
    /// </summary>
    private static string Rows(params string[] lines) => JsonSerializer.Serialize(lines.Select((a, i) => new { line = i + 1, a }));

    /// <summary>A GeoTIFF of 60 × 60 cells rising 1 m a column from 100 m, its north-west corner at (north, west).</summary>
    private string WriteGrid(double west, double north, double cell)
    {
        // Same slope as in the bridge tests: each value is 100 plus the column index. The corner
        // and cell size are parameters here.
        var values = new float[60 * 60];
        for (int i = 0; i < values.Length; i++)
            values[i] = 100 + i % 60;
        string path = Path.Combine(folder, "grid.tif");
        GeoTiffWriter.Write(new ElevationGrid(60, 60, values, RasterCrs.Wgs84Geographic, west, north, cell, cell), path);
        return path;
    }

    [Fact]
    public async Task PastedCoordinatesAndAKmlComeBackAsRowsPointsAndZone()
    {
        var bridge = Bridge();
        await bridge.HandleAsync($$"""{"type":"coords","purpose":"LatLon","rows":{{Rows("name,lat,lon", "A,39.47,-0.37", "B,139.5,-0.36", "C,39.48,-0.36")}}}""");
        var reply = Last(MapMessageTypes.Coords);
        var rows = reply.GetProperty("rows").EnumerateArray().ToList();
        Assert.Equal(new[] { 2, 3, 4 }, rows.Select(r => r.GetProperty("line").GetInt32()));
        Assert.Equal(new[] { true, false, true }, rows.Select(r => r.GetProperty("ok").GetBoolean()));
        Assert.NotNull(rows[1].GetProperty("error").GetString());
        // Only rows A and C become points, each as [lat, lon], so the invalid row is left out of
        // the polygon.
        Assert.Equal(new[] { 39.47, -0.37, 39.48, -0.36 }, reply.GetProperty("points").EnumerateArray().SelectMany(p => p.EnumerateArray()).Select(v => v.GetDouble()));
        // For longitude -0.37, the UTM zone is floor((-0.37 + 180) / 6) + 1 = 30. The latitude is
        // positive, so the zone is north.
        Assert.Equal("30N", reply.GetProperty("zone").GetString());

        await bridge.HandleAsync($$"""{"type":"coords","purpose":"Utm","zone":"","rows":{{Rows("725000 4372000")}}}""");
        // A UTM purpose with an empty zone is answered with an error.
        Assert.NotNull(Last(MapMessageTypes.Coords).GetProperty("error").GetString());

        string kml = Path.Combine(folder, "plot.kml");
        File.WriteAllText(kml, """
            <kml xmlns="http://www.opengis.net/kml/2.2"><Placemark><name>Plot</name><Polygon><outerBoundaryIs><LinearRing>
            <coordinates>-0.378,39.469 -0.375,39.469 -0.375,39.471 -0.378,39.471 -0.378,39.469</coordinates>
            </LinearRing></outerBoundaryIs></Polygon></Placemark></kml>
            """);
        // The KML path is read from disk and converted to UTM rows, with the zone taken from the
        // coordinates.
        await bridge.HandleAsync($$"""{"type":"coords","purpose":"Utm","file":{{JsonSerializer.Serialize(kml)}}}""");
        reply = Last(MapMessageTypes.Coords);
        Assert.Equal("30N", reply.GetProperty("zone").GetString());
        // The ring lists 5 lon,lat pairs whose last repeats the first, so 4 points come back, each
        // flipped to [lat, lon].
        Assert.Equal(4, reply.GetProperty("points").GetArrayLength());
        Assert.Equal(new[] { 39.469, -0.378 }, reply.GetProperty("points")[0].EnumerateArray().Select(v => v.GetDouble()));
        // -0.378° lies 2.622° east of zone 30's meridian: about 225 km at 39.47° N.
        var first = reply.GetProperty("rows")[0];
        Assert.True(first.GetProperty("ok").GetBoolean());
        // The easting adds the 500 000 m false easting to the roughly 225 km offset, giving about
        // 725 000 m. It is parsed with the invariant culture because the reply text uses a dot
        // decimal point.
        Assert.InRange(double.Parse(first.GetProperty("a").GetString()!, System.Globalization.CultureInfo.InvariantCulture), 724000, 727000);
    }

    [Fact]
    public async Task LocalGeoTiffAnswersWithItsExtentCrsAndResolution()
    {
        var bridge = Bridge();
        string path = WriteGrid(2.30, 48.90, 0.001);
        await bridge.HandleAsync($$"""{"type":"localFile","path":{{JsonSerializer.Serialize(path)}}}""");
        var reply = Last(MapMessageTypes.LocalFile);
        // Bounds come as [south, west, north, east]: 60 cells of 0.001° from 48.90° N and 2.30° E.
        // They are compared within 1e-9 because of floating-point sums.
        Assert.Equal(new[] { 48.84, 2.30, 48.90, 2.36 }, reply.GetProperty("bounds").EnumerateArray().Select(v => v.GetDouble()), (a, b) => Math.Abs(a - b) < 1e-9);
        string info = reply.GetProperty("info").GetString()!;
        Assert.Contains(RasterCrs.Wgs84Geographic.ToString(), info);
        // 0.001° of longitude at 48.87° N.
        Assert.Contains("73.2 m", info);

        await bridge.HandleAsync($$"""{"type":"localFile","path":{{JsonSerializer.Serialize(path + ".missing")}}}""");
        // A nonexistent path yields an error field instead of bounds.
        Assert.NotNull(Last(MapMessageTypes.LocalFile).GetProperty("error").GetString());
    }

    [Fact]
    public async Task ContextOfTheProcessedAreaIsShownAndHandedToTheCreateOptions()
    {
        // The OSM client's HTTP goes through ServiceRedirect to the address from Services(), and
        // it is given an "overpass" folder under the test folder.
        using var osm = new OsmContextClient(new HttpClient(new ServiceRedirect(null, Services())), Path.Combine(folder, "overpass"));
        var bridge = Bridge(osm: osm);
        // The 0.0001° grid from -0.380° E, 39.473° N spans 0.006° each way, to -0.374° E and
        // 39.467° N, so it covers the requested area.
        string settings = $$"""
            {"localFile":{{JsonSerializer.Serialize(WriteGrid(-0.380, 39.473, 0.0001))}},"interval":1,"masterEvery":5,"useContext":true,
             "buildings":true,"buildingsEstimated":true,"buildingHeight":6,"roads":true,"sidewalks":true,"sidewalkWidth":2}
            """;
        // Process must run first so the bridge has an area for the context request.
        await bridge.HandleAsync($$"""{"type":"process","shape":"Square","area":[[39.469,-0.378],[39.471,-0.375]],"settings":{{settings}}}""");
        await bridge.HandleAsync($$"""{"type":"context","settings":{{settings}}}""");

        // The stand-in's box: a building 12 m high, one of 5 levels, one without height; a residential road and one of 3 lanes.
        var context = Last(MapMessageTypes.Context);
        // Heights are sorted so reply order does not matter. The building without height gets the
        // buildingHeight of 6 m, and the five-level one comes back at 15 m.
        Assert.Equal(new[] { 6.0, 12, 15 }, context.GetProperty("items").EnumerateArray().Select(b => b.GetProperty("h").GetDouble()).Order());
        Assert.Equal((1, 1, 1), (context.GetProperty("tagged").GetInt32(), context.GetProperty("levels").GetInt32(), context.GetProperty("estimated").GetInt32()));
        // Only one of the two roads has a width, the one with lanes.
        Assert.Equal((2, 1), (context.GetProperty("roadCount").GetInt32(), context.GetProperty("roadsWithWidth").GetInt32()));
        Assert.NotEqual(0, context.GetProperty("roads").GetArrayLength());

        await bridge.HandleAsync($$"""{"type":"create","settings":{{settings}}}""");
        Assert.NotNull(options);
        // Create passes the fetched buildings and roads on as options, keyed by their OSM-derived
        // ids.
        Assert.Equal(new[] { "relation-201", "way-101", "way-102" }, options.Buildings.Select(b => b.Id).Order());
        Assert.Equal(new[] { "OSM-301", "OSM-302" }, options.Roads.Select(r => r.Id).Order());
    }

    [Fact]
    public async Task UpdateAtStartIsANoticeOfTheNewerVersion()
    {
        using var updates = new UpdateClient(new HttpClient(new ServiceRedirect(null, Services())));
        await Bridge(updates: updates).HandleAsync("""{"type":"init"}""");

        var notice = Last(MapMessageTypes.Update);
        // The init reply is posted first, and the update notice follows it.
        Assert.Equal(MapProtocol.Init, posted[0].GetProperty("type").GetString());
        Assert.True(UpdateFeed.IsNewer(notice.GetProperty("version").GetString(), UpdateFeed.CurrentVersion));
        Assert.Equal(UpdateFeed.CurrentVersion, notice.GetProperty("current").GetString());
        Assert.StartsWith(UpdateFeed.BaseUrl, notice.GetProperty("page").GetString());
    }

    [Fact]
    public void WindowSizeAndStateAreKeptBetweenRuns()
    {
        // Each call builds a new bridge over the same folder, so the placement survives only
        // through what SaveWindow writes to disk. Before any save, LoadWindow returns null.
        Assert.Null(Bridge().LoadWindow());
        Bridge().SaveWindow(new WindowPlacement { Width = 1000, Height = 700, Maximized = true });

        var placement = Bridge().LoadWindow();
        Assert.Equal((1000.0, 700.0, true), (placement!.Width, placement.Height, placement.Maximized));
    }

    [Fact]
    public async Task ApiKeyFromTheVariableShowsAndAMadeUpLicenceKeyLeavesTheFreePlan()
    {
        string? before = Environment.GetEnvironmentVariable(TopoSettings.ApiKeyEnvironmentVariable);
        // The previous value is restored in finally, so other tests in the process do not see this
        // key even if HandleAsync throws.
        Environment.SetEnvironmentVariable(TopoSettings.ApiKeyEnvironmentVariable, "key-from-the-variable");
        try
        {
            await Bridge(new TopoSettings { LicenseKey = "CYMX-PRO-0000-0000-0000" }).HandleAsync("""{"type":"init"}""");
        }
        finally
        {
            Environment.SetEnvironmentVariable(TopoSettings.ApiKeyEnvironmentVariable, before);
        }

        // Reading the reply after the restore is fine, since the init message was posted while the
        // variable was set.
        var init = Last(MapProtocol.Init);
        Assert.True(init.GetProperty("hasApiKey").GetBoolean());
        // The licence key set in settings does not lift the plan from "Free".
        Assert.Equal("Free", init.GetProperty("license").GetProperty("plan").GetString());
    }
}
