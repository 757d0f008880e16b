/*
 * Drives MapBridge with the JSON messages a map page would send and checks the replies it posts
 * back, the create options it raises, and the settings it saves. Each test builds a bridge over a
 * fresh temp folder and a fixed Revit context, and records every posted reply. A successful run
 * takes init, then process with an area, then create. create raises Created only after a process
 * has produced a result.
 */
using System.Text.Json;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.Core.Settings;
using CYMERIX.TopoMap.UI.Creation;
using CYMERIX.TopoMap.UI.MapHost;
using Xunit;

namespace CYMERIX.TopoMap.UI.Tests;

public class MapBridgeTests
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "topomap-ui-tests", Guid.NewGuid().ToString("N"));
    private readonly List<JsonElement> posted = new();
    private TopoResult? result;
    private CreateOptions? options;

    private MapBridge Bridge()
    {
        // The bridge writes settings.json and the exports folder under this per-instance folder,
        // so it must exist before the bridge is built.
        Directory.CreateDirectory(folder);
        var context = new RevitContext
        {
            ToposolidTypes = { new NamedItem(11, "Soil"), new NamedItem(12, "Rock") },
            Levels = { new NamedItem(21, "Level 0"), new NamedItem(22, "Level 1") },
            DefaultLevelId = 21,
        };
        // Each reply is cloned so the element stays valid apart from the JsonDocument it was
        // parsed from.
        var bridge = new MapBridge(context, json => posted.Add(JsonDocument.Parse(json).RootElement.Clone()),
            new TopoSettings(), Path.Combine(folder, "settings.json"), Path.Combine(folder, "exports"), null);
        // Captures what Created hands out, so a test can assert on the result and options after
        // create. Both stay null if the event never fires.
        bridge.Created += (r, o) => (result, options) = (r, o);
        return bridge;
    }

    /// <summary>
    /// Enumerable.Last throws if no reply of that type was posted, which fails the test.
    /// </summary>
    private JsonElement Last(string type) => posted.Last(m => m.GetProperty("type").GetString() == type);

    /// <summary>A slope of 0.001° cells, 100 m at its west edge rising 1 m per column, as a GeoTIFF.</summary>
    private string WriteSlope()
    {
        const int size = 60;
        // Row-major values: the column is i % 60, so heights run from 100 m at the west edge to
        // 159 m at the east edge, the same in every row.
        var values = new float[size * size];
        for (int i = 0; i < values.Length; i++)
            values[i] = 100 + i % size;
        string path = Path.Combine(folder, "slope.tif");
        // The north-west corner is at 48.90° N, 2.30° E. With 60 cells of 0.001°, the grid reaches
        // 48.84° N and 2.36° E.
        GeoTiffWriter.Write(new ElevationGrid(size, size, values, RasterCrs.Wgs84Geographic, 2.30, 48.90, 0.001, 0.001), path);
        return path;
    }

    [Fact]
    public async Task PageMessagesRunAnAreaOverALocalGeoTiffIntoTheCreateOptions()
    {
        var bridge = Bridge();
        await bridge.HandleAsync("""{"type":"init"}""");
        var init = Last(MapProtocol.Init);
        Assert.Equal(DemCatalog.All.Count, init.GetProperty("sources").GetArrayLength());
        // With default settings, the type id is that of the first toposolid type in the context,
        // 11 ("Soil").
        Assert.Equal(11, init.GetProperty("settings").GetProperty("typeId").GetInt64());
        Assert.Equal("Free", init.GetProperty("license").GetProperty("plan").GetString());

        // The $$ raw string keeps single braces literal, and {{…}} interpolates the JSON-escaped
        // path of the slope file.
        string settings = $$"""
            {"localFile":{{JsonSerializer.Serialize(WriteSlope())}},"interval":5,"masterEvery":2,"nativeContours":true,
             "typeId":12,"levelId":22,"elevationMode":"Real","referencePoint":"SouthWest","placement":"Georeferenced",
             "sectorize":true,"sectorAuto":true,"sectorCount":7,"terrainTolerance":0.2,"exportDxf":true,"exportCsv":false}
            """;
        // The area is given as [lat, lon] corners, south-west then north-east.
        await bridge.HandleAsync($$"""{"type":"process","shape":"Square","area":[[48.86,2.31],[48.89,2.35]],"settings":{{settings}}}""");
        Assert.Contains(posted, m => m.GetProperty("type").GetString() == MapProtocol.Progress);
        var summary = Last(MapProtocol.Result);

        await bridge.HandleAsync($$"""{"type":"create","settings":{{settings}}}""");

        Assert.NotNull(result);
        Assert.Equal((48.86, 2.31, 48.89, 2.35), (result.Area.South, result.Area.West, result.Area.North, result.Area.East));
        // Columns 10 to 50 of the slope lie in the area: 110 to 150 m.
        Assert.InRange(result.Statistics.MinElevation, 109, 112);
        // The tolerance allows for cells on the area's edges.
        Assert.InRange(result.Statistics.MaxElevation, 148, 151);
        // Every contour elevation is a whole multiple of the interval, 5.
        Assert.All(result.Contours, c => Assert.Equal(0, c.Elevation % 5));
        Assert.Equal(result.Statistics.ContourCount, summary.GetProperty("contours").GetInt32());
        Assert.Equal(result.Statistics.PointCount, summary.GetProperty("points").GetInt64());

        Assert.NotNull(options);
        Assert.Equal((12, 22), (options.ToposolidTypeId, options.LevelId));
        Assert.Equal((ReferencePointKind.SouthWest, ElevationMode.Real), (options.ReferencePoint, options.ElevationMode));
        Assert.True(options.Georeference && options.Sectorize);
        // With sectorAuto true, SectorCount is expected as 0 even though sectorCount 7 was sent.
        Assert.Equal((5, 2, 0, 0.2), (options.Contours.Interval, options.Contours.MasterEvery, options.SectorCount, options.TerrainTolerance));
        Assert.Equal(Path.Combine(folder, "exports"), Path.GetDirectoryName(options.DxfPath));
        Assert.EndsWith(".dxf", options.DxfPath);
        // exportCsv was false, so no CSV path is set, while the DXF lands in the exports folder.
        Assert.Null(options.CsvPath);

        var saved = TopoSettings.Load(Path.Combine(folder, "settings.json"));
        // The saved settings store names rather than ids: type 12 is "Rock" and level 22 is "Level
        // 1". The shape comes from the process message.
        Assert.Equal((5.0, "Rock", "Level 1", "Square"), (saved.Interval, saved.ToposolidType, saved.Level, saved.Shape));
    }

    [Fact]
    public async Task ProcessWithoutAnAreaAndCreateBeforeAResultAnswerWithErrors()
    {
        var bridge = Bridge();
        await bridge.HandleAsync("""{"type":"process","shape":"Polygon","settings":{"interval":1,"masterEvery":5}}""");
        // A process message with no area gets exactly one error reply and nothing else.
        Assert.Equal(MapProtocol.Error, Assert.Single(posted).GetProperty("type").GetString());

        await bridge.HandleAsync("""{"type":"create","settings":{"interval":1,"masterEvery":5}}""");
        Assert.Equal(2, posted.Count(m => m.GetProperty("type").GetString() == MapProtocol.Error));
        // A create with no prior result adds a second error, and Created is not raised.
        Assert.Null(options);
    }
}
