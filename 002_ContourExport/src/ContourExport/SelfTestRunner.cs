/*
 * Runs a headless self-test when an environment variable names an existing JSON manifest file.
 * Register hooks Revit's first idle event, and Run then reads the manifest. For each case, RunCase
 * creates a new project, fetches elevation data through the pipeline, optionally fetches OSM
 * context, builds terrain and appends measured counts and timings to a report. The report goes to
 * the manifest's log path, or to a fallback path beside the manifest, and the process is then
 * killed. A progress log with timestamps is written beside the manifest throughout the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Localization;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Settings;
using CYMERIX.TopoMap.UI.Creation;

namespace ContourExport;

/// <summary>Headless CI harness that runs a case manifest through the real pipeline and writes a log.</summary>
internal static class SelfTestRunner
{
    /// <summary>Environment variable naming the manifest file; its presence activates the harness.</summary>
    public const string SelfTestEnvVar = "CYMERIX_TOPOMAP_SELFTEST";

    /// <summary>Arms the harness to run when Revit reaches its first idle frame.</summary>
    public static void Register(UIControlledApplication application)
    {
        // If the variable is unset, blank or points to a missing file, nothing is registered and
        // Revit starts normally.
        var path = Environment.GetEnvironmentVariable(SelfTestEnvVar);
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            return;
        }

        // The handler is declared first and assigned afterwards so the lambda can refer to itself.
        // It can then unsubscribe on its first call, which makes the run happen only once.
        EventHandler<IdlingEventArgs> handler = null;
        handler = (sender, _) =>
        {
            ((UIApplication)sender).Idling -= handler;
            Run((UIApplication)sender, path);
        };
        application.Idling += handler;
    }

    private static void Run(UIApplication uiApp, string manifestPath)
    {
        // This progress log is separate from the report file. It receives the start stamp and
        // every message the terrain builder sends to its log sink.
        var logPath = manifestPath + StringTable.GetString38();
        File.WriteAllText(logPath, StringTable.GetString39() + DateTime.Now.ToString("O", CultureInfo.InvariantCulture) + Environment.NewLine);
        // Each sink message is appended straight after an HH:mm:ss.fff timestamp with no
        // separator. The file is reopened for every message.
        TerrainBuilder.SetLogSink(m => File.AppendAllText(logPath, DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + m + Environment.NewLine));

        var report = new StringBuilder();
        BatchManifest manifest = null;
        // An exception from any case ends the whole loop, so later cases do not run. The exception
        // text is recorded as a single FATAL entry.
        try
        {
            using (var stream = File.OpenRead(manifestPath))
            {
                manifest = (BatchManifest)new DataContractJsonSerializer(typeof(BatchManifest)).ReadObject(stream);
            }

            foreach (var testCase in manifest.Cases)
            {
                report.AppendLine(RunCase(uiApp, testCase)).AppendLine();
            }
        }
        catch (Exception ex)
        {
            report.AppendLine("SELFTEST FATAL " + ex);
        }

        // The fallback replaces the manifest's extension with ".log", so "cases.json" becomes
        // "cases.log".
        File.WriteAllText(manifest?.Log ?? Path.ChangeExtension(manifestPath, ".log"), report.ToString());
        // Killing the process ends the Revit session right after the report is written. No later
        // code or shutdown handling runs.
        Process.GetCurrentProcess().Kill();
    }

    private static string RunCase(UIApplication uiApp, TestCase testCase)
    {
        var report = new StringBuilder("SELFTEST " + testCase.Name + Environment.NewLine);
        TerrainBuilder.GetLogSink()?.Invoke("SELFTEST " + testCase.Name);
        var watch = Stopwatch.StartNew();

        var application = uiApp.Application;
        // The default template is used if its file exists; otherwise a blank imperial project is
        // created.
        var document = File.Exists(application.DefaultProjectTemplate)
            ? application.NewProjectDocument(application.DefaultProjectTemplate)
            : application.NewProjectDocument(UnitSystem.Imperial);
        report.AppendLine(string.Format(CultureInfo.InvariantCulture, "headless {0:0.0}s template {1}", watch.Elapsed.TotalSeconds, Path.GetFileName(application.DefaultProjectTemplate)));

        GeoPolygon polygon = null;
        if (!string.IsNullOrEmpty(testCase.KmlPath))
        {
            // Of all shapes in the KML file, the one whose ring has the most points is used. First
            // throws if the file yields no shapes.
            var shape = KmlReader.Read(testCase.KmlPath).OrderByDescending(m => m.Ring.Count).First();
            polygon = new GeoPolygon(shape.Ring);
        }
        else if (testCase.Polygon != null)
        {
            polygon = new GeoPolygon(testCase.Polygon.Select(m => new GeoPoint(m[0], m[1])));
        }

        // The rectangle is only used when exactly four numbers are given; otherwise bounds stays
        // null.
        var bounds = testCase.Rect != null && testCase.Rect.Length == 4
            ? new GeoBounds(testCase.Rect[0], testCase.Rect[1], testCase.Rect[2], testCase.Rect[3])
            : null;

        // The area is the polygon's bounds when a polygon exists, and otherwise the rectangle. A
        // DEM source from the catalog is looked up only when no local TIF is given, and it
        // defaults to the "SRTMGL1" id. A non-positive cell size becomes null.
        var request = new TopoRequest
        {
            Polygon = polygon,
            Area = polygon?.Bounds ?? bounds,
            LocalFilePath = testCase.TifPath,
            Source = testCase.TifPath == null
                ? DemCatalog.Find(testCase.SourceId ?? "SRTMGL1")
                : null,
            ApiKey = TopoSettings.Load().GetApiKey(),
            CellSize = testCase.CellSize > 0 ? testCase.CellSize : (double?)null,
        };

        watch.Restart();
        TopoResult result;
        using (var client = new OpenTopographyClient())
        {
            // The async pipeline runs on a thread-pool task and the caller blocks on its result.
            // This keeps its continuations off the calling Revit thread.
            result = Task.Run(() => new TopoPipeline(new DemRepository(client, new DemCache(), null)).RunAsync(request, null, default)).GetAwaiter().GetResult();
        }

        TerrainBuilder.GetLogSink()?.Invoke(StringTable.GetString46());
        report.AppendLine(string.Format(CultureInfo.InvariantCulture, "dem {0:0.0}s points {1} cell {2} m", watch.Elapsed.TotalSeconds, result.Statistics.PointCount, result.Statistics.CellSize));

        OsmContext context = null;
        if (testCase.IncludeBuildings || testCase.IncludeRoads || testCase.IncludeSidewalks)
        {
            watch.Restart();
            using (var client = new OsmContextClient())
            {
                // The context area falls back from polygon bounds, to the rectangle, to the area
                // the pipeline returned.
                context = Task.Run(() => client.GetContextAsync(polygon?.Bounds ?? bounds ?? result.Area, 6, default)).GetAwaiter().GetResult();
            }

            report.AppendLine(string.Format(CultureInfo.InvariantCulture, "osm {0:0.0}s buildings {1} roads {2}", watch.Elapsed.TotalSeconds, context.Buildings.Count, context.Roads.Count));
        }

        // The level whose elevation is closest to zero is chosen, and the first toposolid type
        // found is used. Either First call throws if the new project has none.
        var level = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>()
            .OrderBy(m => Math.Abs(m.Elevation)).First();
        var type = new FilteredElementCollector(document).OfClass(typeof(ToposolidType)).Cast<ToposolidType>().First();

        // A contour interval of 0 (absent from JSON) becomes 1. Road lines are passed only when
        // roads or sidewalks were requested and context was fetched; otherwise the list is empty.
        var options = new CreateOptions
        {
            ToposolidTypeId = type.Id.Value,
            LevelId = level.Id.Value,
            ReferencePoint = ReferencePointKind.Center,
            ElevationMode = ElevationMode.Real,
            Georeference = testCase.Georeference,
            NativeContours = !testCase.SkipContours,
            ModelLines = testCase.ModelLines,
            Sectorize = testCase.Sectorize,
            Contours = new ContourOptions { Interval = testCase.ContourInterval != 0 ? testCase.ContourInterval : 1, MasterEvery = 5 },
            SectorMaxPoints = testCase.SectorMaxPoints,
            SectorCount = testCase.SectorCount,
            Buildings = testCase.IncludeBuildings && context != null ? context.Buildings : new List<BuildingFootprint>(),
            Roads = testCase.IncludeRoads || testCase.IncludeSidewalks ? context != null ? context.Roads : new List<RoadLine>() : new List<RoadLine>(),
            CreateRoads = testCase.IncludeRoads,
            CreateSidewalks = testCase.IncludeSidewalks,
        };

        watch.Restart();
        if (testCase.TerrainTolerance != null)
        {
            options.TerrainTolerance = testCase.TerrainTolerance.Value;
        }

        // The shared static batch size is saved here so the finally block can restore it after
        // this case.
        var previous = ToposolidBuilder.BatchSize;
        if (testCase.BatchSize > 0)
        {
            ToposolidBuilder.BatchSize = testCase.BatchSize;
        }

        bool created;
        try
        {
            created = TerrainBuilder.BuildTopography(document, result, options, false);
        }
        finally
        {
            // Restores the shared batch size setting even when the build throws, so one case's
            // batch size never carries over into the next case.
            ToposolidBuilder.BatchSize = previous;
        }

        report.AppendLine(string.Format(CultureInfo.InvariantCulture, "create {0:0.0}s created {1}", watch.Elapsed.TotalSeconds, created));

        var toposolids = new FilteredElementCollector(document).OfClass(typeof(Toposolid)).Cast<Toposolid>().ToList();
        // Toposolids with a host are counted as hosts. Only unhosted ones add to the area, which
        // is converted from square feet to square metres: 100 ft² × 0.09290304 = 9.29 m².
        var hosts = toposolids.Count(m => m.HostTopoId != ElementId.InvalidElementId);
        var area = toposolids.Where(m => m.HostTopoId == ElementId.InvalidElementId).Sum(m => m.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED)?.AsDouble() ?? 0) * 0.09290304;
        // This counts non-type elements in the category given by the raw integer id; the count is
        // reported under the "pipes" label.
        var categoryCount = new FilteredElementCollector(document).OfCategory((BuiltInCategory)(-2003400)).WhereElementIsNotElementType().GetElementCount();
        report.AppendLine(string.Format(CultureInfo.InvariantCulture, "geometry chunks {0} hosts {1} pipes {2} area {3:0.0}m2", toposolids.Count - hosts, hosts, categoryCount, area));

        if (polygon != null)
        {
            // The absolute value makes the reported polygon area independent of ring winding
            // direction.
            report.AppendLine(string.Format(CultureInfo.InvariantCulture, "polyarea {0:0}m2", Math.Abs(PolygonMath.SignedArea(result.PolygonUtm))));
        }

        report.AppendLine(TerrainBuilder.GetLastLog());
        return report.ToString();
    }

    /// <summary>
    /// Any member missing from the JSON keeps its default value: null, 0 or false.
    /// </summary>
    [DataContract]
    private sealed class BatchManifest
    {
        [DataMember(Name = "log")] public string Log { get; set; }

        [DataMember(Name = "cases")] public TestCase[] Cases { get; set; }
    }

    [DataContract]
    private sealed class TestCase
    {
        [DataMember(Name = "name")] public string Name { get; set; }

        [DataMember(Name = "tif")] public string TifPath { get; set; }

        [DataMember(Name = "source")] public string SourceId { get; set; }

        [DataMember(Name = "kml")] public string KmlPath { get; set; }

        [DataMember(Name = "polygon")] public double[][] Polygon { get; set; }

        [DataMember(Name = "rect")] public double[] Rect { get; set; }

        [DataMember(Name = "cell")] public double CellSize { get; set; }

        [DataMember(Name = "sectorize")] public bool Sectorize { get; set; }

        [DataMember(Name = "sectorPoints")] public int SectorMaxPoints { get; set; }

        [DataMember(Name = "sectorCount")] public int SectorCount { get; set; }

        [DataMember(Name = "noContours")] public bool SkipContours { get; set; }

        [DataMember(Name = "modelLines")] public bool ModelLines { get; set; }

        /// <summary>
        /// Values of 0 or below leave the builder's current batch size unchanged.
        /// </summary>
        [DataMember(Name = "batch")] public int BatchSize { get; set; }

        /// <summary>
        /// A nullable value, so an absent tolerance leaves the option's default in place, while an
        /// explicit 0 is applied.
        /// </summary>
        [DataMember(Name = "tolerance")] public double? TerrainTolerance { get; set; }

        [DataMember(Name = "interval")] public double ContourInterval { get; set; }

        [DataMember(Name = "georeference")] public bool Georeference { get; set; }

        [DataMember(Name = "buildings")] public bool IncludeBuildings { get; set; }

        [DataMember(Name = "roads")] public bool IncludeRoads { get; set; }

        [DataMember(Name = "sidewalks")] public bool IncludeSidewalks { get; set; }
    }
}
