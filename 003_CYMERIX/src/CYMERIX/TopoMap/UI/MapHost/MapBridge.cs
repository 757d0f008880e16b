/*
 * Serves the map web page that is hosted in the window. It defines the JSON data contracts that
 * travel between the page and the host, and MapBridge, which reads each incoming message and
 * replies through the post delegate. HandleAsync parses the text as a PageMessage and switches on
 * its type tag. Process runs the terrain pipeline, relays progress and keeps the TopoResult.
 * Context and Create depend on that stored result, and both reuse one OpenStreetMap fetch that is
 * cached per result. Settings are copied between the panel form and TopoSettings and saved to disk
 * on Settings, Process and Create.
 */
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Licensing;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.Core.Settings;
using CYMERIX.TopoMap.Core.Updates;
using CYMERIX.TopoMap.UI.Creation;

namespace CYMERIX.TopoMap.UI.MapHost;

/// <summary>
/// The panel's form, sent to the page inside InitMessage and read back from page messages. ToPanel
/// fills it from TopoSettings, and Save writes it back.
/// </summary>
[DataContract]
public sealed class PanelSettings
{
    [DataMember(Name = "source")] public string? Source { get; set; }
    [DataMember(Name = "localFile")] public string? LocalFile { get; set; }
    /// <summary>
    /// Null is passed unchanged to TopoRequest.CellSize and saved unchanged.
    /// </summary>
    [DataMember(Name = "cell")] public double? Cell { get; set; }
    [DataMember(Name = "interval")] public double Interval { get; set; }
    [DataMember(Name = "masterEvery")] public int MasterEvery { get; set; }
    [DataMember(Name = "nativeContours")] public bool NativeContours { get; set; }
    [DataMember(Name = "modelLines")] public bool ModelLines { get; set; }
    [DataMember(Name = "polyline")] public bool Polyline { get; set; }
    [DataMember(Name = "groupLines")] public bool GroupLines { get; set; }
    [DataMember(Name = "keepDownloads")] public bool KeepDownloads { get; set; }
    [DataMember(Name = "downloadsMb")] public double DownloadsMb { get; set; }
    [DataMember(Name = "sectorize")] public bool Sectorize { get; set; }
    /// <summary>
    /// When SectorAuto is true, 0 is saved and sent as the sector count. ToPanel reads a saved 0
    /// back as SectorAuto true, so auto with count 6 reloads as auto with count 0.
    /// </summary>
    [DataMember(Name = "sectorCount")] public int SectorCount { get; set; }
    [DataMember(Name = "sectorAuto")] public bool SectorAuto { get; set; }
    [DataMember(Name = "smoothing")] public int Smoothing { get; set; }
    [DataMember(Name = "simplify")] public double Simplify { get; set; }
    [DataMember(Name = "minLength")] public double MinLength { get; set; }
    /// <summary>
    /// Null keeps the saved tolerance in both Save and CreateAsync.
    /// </summary>
    [DataMember(Name = "terrainTolerance")] public double? TerrainTolerance { get; set; }
    /// <summary>
    /// These three texts are parsed with fallbacks in CreateAsync: unknown elevation modes become
    /// SubtractMinimum, unknown reference points become Center, and Placement is georeferenced only
    /// when it equals Georeferenced.
    /// </summary>
    [DataMember(Name = "elevationMode")] public string? ElevationMode { get; set; }
    [DataMember(Name = "referencePoint")] public string? ReferencePoint { get; set; }
    [DataMember(Name = "placement")] public string? Placement { get; set; }
    [DataMember(Name = "useProjectCoordinates")] public bool UseProjectCoordinates { get; set; }
    /// <summary>
    /// Ids of the host's toposolid type and level; Save stores them by name, and ToPanel looks them
    /// up by name again.
    /// </summary>
    [DataMember(Name = "typeId")] public long TypeId { get; set; }
    [DataMember(Name = "levelId")] public long LevelId { get; set; }
    [DataMember(Name = "exportDxf")] public bool ExportDxf { get; set; }
    [DataMember(Name = "exportCsv")] public bool ExportCsv { get; set; }
    /// <summary>
    /// ToPanel never fills this, so the page never receives the stored key. Null leaves the saved
    /// key as it is.
    /// </summary>
    [DataMember(Name = "apiKey")] public string? ApiKey { get; set; }
    [DataMember(Name = "buildings")] public bool Buildings { get; set; }
    [DataMember(Name = "buildingsEstimated")] public bool BuildingsEstimated { get; set; }
    [DataMember(Name = "buildingHeight")] public double BuildingHeight { get; set; }
    [DataMember(Name = "roads")] public bool Roads { get; set; }
    [DataMember(Name = "sidewalks")] public bool Sidewalks { get; set; }
    [DataMember(Name = "useContext")] public bool UseContext { get; set; }
    [DataMember(Name = "sidewalkWidth")] public double SidewalkWidth { get; set; }
}

/// <summary>
/// One DemCatalog entry as the page lists it.
/// </summary>
[DataContract]
public sealed class SourceInfo
{
    [DataMember(Name = "code")] public string? Code { get; set; }
    [DataMember(Name = "name")] public string? Name { get; set; }
    [DataMember(Name = "kind")] public string? Kind { get; set; }
    [DataMember(Name = "res")] public double Resolution { get; set; }
    [DataMember(Name = "datum")] public string? Datum { get; set; }
    [DataMember(Name = "note")] public string? Note { get; set; }
    [DataMember(Name = "needsKey")] public bool NeedsKey { get; set; }
    /// <summary>
    /// Four values in the order south, west, north, east.
    /// </summary>
    [DataMember(Name = "coverage")] public double[]? Coverage { get; set; }
}

/// <summary>
/// An id and name pair, used for toposolid types and levels.
/// </summary>
[DataContract]
public sealed class ItemInfo
{
    [DataMember(Name = "id")] public long Id { get; set; }
    [DataMember(Name = "name")] public string? Name { get; set; }
}

/// <summary>
/// Host → page reply to Init, built by Init().
/// </summary>
[DataContract]
public sealed class InitMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapProtocol.Init;
    [DataMember(Name = "host")] public string? Host { get; set; }
    [DataMember(Name = "sources")] public SourceInfo[]? Sources { get; set; }
    [DataMember(Name = "types")] public ItemInfo[]? Types { get; set; }
    [DataMember(Name = "levels")] public ItemInfo[]? Levels { get; set; }
    /// <summary>
    /// Id of the first toposolid type, or 0 when the host has none.
    /// </summary>
    [DataMember(Name = "defaultTypeId")] public long DefaultTypeId { get; set; }
    [DataMember(Name = "defaultLevelId")] public long DefaultLevelId { get; set; }
    [DataMember(Name = "hasApiKey")] public bool HasApiKey { get; set; }
    [DataMember(Name = "settings")] public PanelSettings? Settings { get; set; }
    [DataMember(Name = "shape")] public string? Shape { get; set; }
    /// <summary>
    /// A copy of context.Coordinates, so the page can show the project's current shared
    /// coordinates.
    /// </summary>
    [DataMember(Name = "project")] public ProjectCoordinatesInfo? Project { get; set; }
    /// <summary>
    /// Both counts come from ToposolidSectors constants, not from the settings.
    /// </summary>
    [DataMember(Name = "sectorPoints")] public int SectorPoints { get; set; }
    [DataMember(Name = "sectorAutoPoints")] public int SectorAutoPoints { get; set; }
    [DataMember(Name = "needsOnboarding")] public bool NeedsOnboarding { get; set; }
    [DataMember(Name = "license")] public LicenseMessage? License { get; set; }
}

/// <summary>
/// Carries the project's shared-coordinate state to the page.
/// </summary>
[DataContract]
public sealed class ProjectCoordinatesInfo
{
    [DataMember(Name = "hasShared")] public bool HasShared { get; set; }
    [DataMember(Name = "byTopoMap")] public bool ByTopoMap { get; set; }
    [DataMember(Name = "zone")] public string? Zone { get; set; }
    [DataMember(Name = "easting")] public double Easting { get; set; }
    [DataMember(Name = "northing")] public double Northing { get; set; }
    [DataMember(Name = "elevation")] public double Elevation { get; set; }
    [DataMember(Name = "angle")] public double Angle { get; set; }
    [DataMember(Name = "date")] public string? Date { get; set; }
}

/// <summary>The "type" tags of the messages between the map page and the host.</summary>
public static class MapProtocol
{
    /// <summary>Page → host when the page has loaded; host → page as the InitMessage.</summary>
    public const string Init = "init";
    /// <summary>Page → host: the panel settings, saved.</summary>
    public const string Settings = "settings";
    /// <summary>Page → host: area and settings, run through the pipeline.</summary>
    public const string Process = "process";
    /// <summary>
    /// Host → page: one message for each report the pipeline makes through Relay.
    /// </summary>
    public const string Progress = "progress";
    /// <summary>
    /// Host → page: the ResultMessage posted once a pipeline run finishes.
    /// </summary>
    public const string Result = "result";
    /// <summary>Page → host: the settings the user confirmed; the window closes with the result.</summary>
    public const string Create = "create";
    /// <summary>Page → host: stops a running process, or leaves the window when none runs.</summary>
    public const string Cancel = "cancel";
    /// <summary>
    /// Host → page: sent for any exception that escapes a handler in HandleAsync, and for unmet
    /// preconditions such as a missing area or a missing result.
    /// </summary>
    public const string Error = "error";
    /// <summary>
    /// Tag of LicenseMessage, which goes to the page inside InitMessage.
    /// </summary>
    public const string License = "license";
}

/// <summary>The "type" tags of the messages in MapPageMessages.cs.</summary>
public static class MapMessageTypes
{
    /// <summary>
    /// HandleAsync answers Coords, LocalFile and Context by posting a reply built by the matching
    /// private method.
    /// </summary>
    public const string Coords = "coords";
    public const string Context = "context";
    public const string Update = "update";
    public const string WindowState = "windowState";
    public const string LocalFile = "localFile";
}

/// <summary>Licence state for the panel. Every key is refused, so the plan is Free.</summary>
[DataContract]
public sealed class LicenseMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapProtocol.License;
    /// <summary>
    /// The name of a Plan value, chosen by settings.CommercialLicense().
    /// </summary>
    [DataMember(Name = "plan")] public string? Plan { get; set; }
}

/// <summary>A page → host message; area and settings are read where the tag takes them.</summary>
[DataContract]
public sealed class PageMessage
{
    /// <summary>
    /// Selects the branch in HandleAsync; a tag matching no case is ignored and gets no reply.
    /// </summary>
    [DataMember(Name = "type")] public string? Type { get; set; }
    /// <summary>"Square" (the area is two opposite corners) or "Polygon" (the area is the ring).</summary>
    [DataMember(Name = "shape")] public string? Shape { get; set; }
    /// <summary>[point] = [lat, lon].</summary>
    [DataMember(Name = "area")] public double[][]? Area { get; set; }
    /// <summary>
    /// When null, Process, Create and Context fall back to ToPanel, and Save ignores it.
    /// </summary>
    [DataMember(Name = "settings")] public PanelSettings? Settings { get; set; }
}

[DataContract]
public sealed class ProgressMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapProtocol.Progress;
    [DataMember(Name = "stage")] public string? Stage { get; set; }
    /// <summary>
    /// Passed through as the pipeline reports it.
    /// </summary>
    [DataMember(Name = "fraction")] public double Fraction { get; set; }
    [DataMember(Name = "message")] public string? Message { get; set; }
}

/// <summary>Summary of a processed area.</summary>
[DataContract]
public sealed class ResultMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapProtocol.Result;
    [DataMember(Name = "zone")] public string? Zone { get; set; }
    [DataMember(Name = "source")] public string? Source { get; set; }
    [DataMember(Name = "min")] public double Min { get; set; }
    [DataMember(Name = "max")] public double Max { get; set; }
    /// <summary>
    /// Grid counts come from the result's statistics.
    /// </summary>
    [DataMember(Name = "points")] public long Points { get; set; }
    [DataMember(Name = "columns")] public long Columns { get; set; }
    [DataMember(Name = "rows")] public long Rows { get; set; }
    [DataMember(Name = "cell")] public double Cell { get; set; }
    [DataMember(Name = "contours")] public int Contours { get; set; }
    [DataMember(Name = "masters")] public int Masters { get; set; }
    [DataMember(Name = "levels")] public int Levels { get; set; }
    /// <summary>
    /// The pipeline's warnings, copied into an array.
    /// </summary>
    [DataMember(Name = "warnings")] public string[]? Warnings { get; set; }
}

[DataContract]
public sealed class ErrorMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapProtocol.Error;
    [DataMember(Name = "message")] public string? Message { get; set; }
}

/// <summary>The window's size and state, kept between runs in window.json beside the settings file.</summary>
[DataContract]
public sealed class WindowPlacement
{
    /// <summary>
    /// Read by LoadWindow and written by SaveWindow as window.json.
    /// </summary>
    [DataMember(Name = "width")] public double Width { get; set; }
    [DataMember(Name = "height")] public double Height { get; set; }
    [DataMember(Name = "maximized")] public bool Maximized { get; set; }
}

/// <summary>
/// Handles the map page's messages, apart from WPF: each message comes in as JSON text, replies go
/// out as JSON text through <c>post</c>. Settings are saved to <c>settingsPath</c>; DXF/CSV exports
/// are named in <c>exportFolder</c>. <c>osm</c> fetches the urban context, <c>updates</c> checks for
/// a newer version when the page starts.
/// </summary>
public sealed class MapBridge(RevitContext context, Action<string> post, TopoSettings settings,
    string settingsPath, string exportFolder, DemRepository? repository,
    OsmContextClient? osm = null, UpdateClient? updates = null)
{
    /// <summary>The TopoSettings placement value that places the terrain at its real coordinates.</summary>
    public const string Georeferenced = "Georeferenced";

    /// <summary>
    /// Non-null only while ProcessAsync awaits the pipeline. Cancel checks it to choose between
    /// cancelling the run and closing the window.
    /// </summary>
    private CancellationTokenSource? run;
    /// <summary>
    /// The last successful pipeline result. It is cleared when a new process starts and stays null
    /// if that run throws, so Context and Create refuse until a run succeeds.
    /// </summary>
    private TopoResult? result;
    /// <summary>
    /// OpenStreetMap data for the current result, cached by FetchContextAsync and cleared by
    /// ProcessAsync.
    /// </summary>
    private OsmContext? osmContext;

    /// <summary>Create: the processed result and the options the user confirmed.</summary>
    public event Action<TopoResult, CreateOptions>? Created;

    /// <summary>Cancel while nothing runs: the user leaves without creating.</summary>
    public event Action? Closed;

    /// <summary>
    /// <paramref name="file"/> is the path of a file the page sent along with the message (a KML
    /// for coords, a GeoTIFF for localFile); without it the message's own file/path is read.
    /// </summary>
    public async Task HandleAsync(string json, string? file = null)
    {
        // Any exception from a handler, whether parsing, I/O, the pipeline or OSM, is turned into
        // an ErrorMessage post, so HandleAsync itself does not throw to the window.
        try
        {
            // The text is parsed as PageMessage first to get the tag. Coords and LocalFile parse
            // the same text again as their own message types.
            var message = Read<PageMessage>(json);
            switch (message.Type)
            {
                case MapProtocol.Init:
                    // The InitMessage goes out before the update check, so the page fills in
                    // without waiting for the network.
                    Post(Init());
                    // A null manifest means no newer version, and nothing more is posted.
                    if (updates != null && await updates.CheckAsync() is { } manifest)
                        Post(new UpdateMessage
                        {
                            Version = manifest.Version, Current = UpdateFeed.CurrentVersion, Date = manifest.Date,
                            Notes = manifest.Notes, Critical = manifest.Critical, Page = UpdateFeed.PageOf(manifest),
                        });
                    break;
                // The shape is saved along with the settings.
                case MapProtocol.Settings: Save(message.Settings, message.Shape); break;
                case MapProtocol.Process: await ProcessAsync(message); break;
                // Without settings in the message, the saved ones are used.
                case MapProtocol.Create: await CreateAsync(message.Settings ?? ToPanel()); break;
                case MapProtocol.Cancel:
                    if (run != null) run.Cancel();
                    else Closed?.Invoke();
                    break;
                // The attached file, if any, takes precedence over the message's own file.
                case MapMessageTypes.Coords: Post(Coords(Read<CoordsMessage>(json), file)); break;
                // The attached path wins over the path in the message.
                case MapMessageTypes.LocalFile: Post(LocalFile(file ?? Read<LocalFileMessage>(json).Path)); break;
                case MapMessageTypes.Context: Post(await ContextAsync(message.Settings ?? ToPanel())); break;
            }
        }
        catch (Exception error)
        {
            // Only the exception's message text reaches the page.
            Post(new ErrorMessage { Message = error.Message });
        }
    }

    /// <summary>Stops a running process (the window is closing).</summary>
    public void Stop() => run?.Cancel();

    /// <summary>
    /// window.json in the same directory as the settings file.
    /// </summary>
    private string WindowFile => Path.Combine(Path.GetDirectoryName(settingsPath)!, "window.json");

    /// <summary>The window's size and state of the last run; null before the first.</summary>
    public WindowPlacement? LoadWindow()
    {
        try
        {
            // A missing file gives null. So does an unreadable file or malformed JSON, through the
            // filtered catch below; other exception types propagate.
            return File.Exists(WindowFile) ? Read<WindowPlacement>(File.ReadAllText(WindowFile)) : null;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or SerializationException)
        {
            return null;
        }
    }

    /// <summary>Called as the window closes; a size that cannot be written is only lost.</summary>
    public void SaveWindow(WindowPlacement placement)
    {
        try
        {
            // Creates the directory first, so the first save works on a new machine.
            Directory.CreateDirectory(Path.GetDirectoryName(WindowFile)!);
            File.WriteAllText(WindowFile, Json(placement));
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
        }
    }

    /// <summary>
    /// Assembles everything the page needs at start from the host context, the DEM catalog and the
    /// saved settings.
    /// </summary>
    private InitMessage Init() => new()
    {
        Host = context.HostInfo,
        Sources = DemCatalog.All.Select(s => new SourceInfo
        {
            Code = s.Code, Name = s.Name, Kind = s.KindLabel, Resolution = s.ResolutionMeters,
            Datum = s.VerticalDatum, Note = s.Note, NeedsKey = s.NeedsApiKey,
            Coverage = [s.CoverageSouth, s.CoverageWest, s.CoverageNorth, s.CoverageEast],
        }).ToArray(),
        Types = context.ToposolidTypes.Select(t => new ItemInfo { Id = t.Id, Name = t.Name }).ToArray(),
        Levels = context.Levels.Select(l => new ItemInfo { Id = l.Id, Name = l.Name }).ToArray(),
        DefaultTypeId = context.ToposolidTypes.FirstOrDefault()?.Id ?? 0,
        DefaultLevelId = context.DefaultLevelId,
        HasApiKey = !string.IsNullOrWhiteSpace(settings.GetApiKey()),
        Settings = ToPanel(),
        Shape = settings.Shape,
        Project = new ProjectCoordinatesInfo
        {
            HasShared = context.Coordinates.HasSharedCoordinates, ByTopoMap = context.Coordinates.SetByTopoMap,
            Zone = context.Coordinates.Zone, Easting = context.Coordinates.Easting,
            Northing = context.Coordinates.Northing, Elevation = context.Coordinates.Elevation,
            Angle = context.Coordinates.AngleDegrees, Date = context.Coordinates.Date,
        },
        SectorPoints = ToposolidSectors.DefaultMaxPoints,
        SectorAutoPoints = ToposolidSectors.AutoSectorPoints,
        NeedsOnboarding = !settings.OnboardingDone,
        License = new LicenseMessage { Plan = (settings.CommercialLicense().Commercial ? Plan.Pro : Plan.Free).ToString() },
    };

    /// <summary>
    /// Pasted coordinates (one row per line, its text in "a") or a KML/KMZ file, read in the
    /// CoordinateFormat named by purpose; UTM needs the zone. The reply carries the rows with their
    /// errors (a file's points written in that format), the points [lat, lon] and their UTM zone.
    /// </summary>
    private static CoordsMessage Coords(CoordsMessage message, string? file)
    {
        // A purpose that names no CoordinateFormat falls back to LatLon.
        var format = Parse(message.Purpose, CoordinateFormat.LatLon);
        // A missing zone is tried as empty text. The result decides hasZone, which controls
        // whether the zone must be derived or is required.
        bool hasZone = UtmZone.TryParse(message.Zone ?? "", out UtmZone zone);
        // The reply echoes the format actually used, the file (attached path first), and the zone
        // as given.
        var reply = new CoordsMessage { Purpose = format.ToString(), File = file ?? message.File, Zone = message.Zone };
        List<CoordinateRow> rows;
        // A file takes precedence over pasted rows.
        if (reply.File != null)
        {
            try
            {
                // Only the ring of the first placemark that KmlReader returns is used.
                var ring = KmlReader.Read(reply.File)[0].Ring;
                // Without a zone, it is taken from the ring's first point.
                if (!hasZone)
                    zone = UtmZone.FromPoint(ring[0]);
                // Each ring point is written out in the chosen format and numbered from 1, and
                // keeps its Point, so every file row comes back usable.
                rows = CoordinateList.Format(ring, format, zone)
                    .Select((cells, i) => new CoordinateRow { Line = i + 1, First = cells[0], Second = cells[1], Point = ring[i] }).ToList();
            }
            catch (KmlFormatException error)
            {
                // KML errors are returned in the coords reply itself, not as an ErrorMessage.
                reply.Error = error.Message;
                return reply;
            }
        }
        else if (format == CoordinateFormat.Utm && !hasZone)
        {
            reply.Error = "Give the UTM zone of the coordinates, e.g. 30N.";
            return reply;
        }
        else
            rows = CoordinateList.Parse(string.Join("\n", (message.Rows ?? []).Select(r => r.First)), format, zone);

        var points = CoordinateList.Points(rows);
        // A row is Ok exactly when it produced a point, so the rows' own errors go back to the
        // page.
        reply.Rows = rows.Select(r => new CoordRowInfo
        {
            Line = r.Line, Label = r.Label, First = r.First, Second = r.Second, Ok = r.Point != null, Error = r.Error,
        }).ToArray();
        reply.Points = points.Select(p => new[] { p.Latitude, p.Longitude }).ToArray();
        // With no points, the rows are still sent, but the zone stays as given.
        if (points.Count == 0)
            reply.Error = "No usable coordinates.";
        else if (format != CoordinateFormat.Utm)
            reply.Zone = UtmZone.FromLatLon(points.Average(p => p.Latitude), points.Average(p => p.Longitude)).ToString();
        else
            reply.Zone = zone.ToString();
        return reply;
    }

    /// <summary>A local GeoTIFF as the source: its extent, CRS and resolution, or why it cannot be read.</summary>
    private static LocalFileMessage LocalFile(string? path)
    {
        // The name is the file name alone, taken from the path.
        var reply = new LocalFileMessage { Path = path, Name = Path.GetFileName(path) };
        try
        {
            // Only DemFormatException and ArgumentException become the reply's error; any other
            // failure reaches HandleAsync.
            var preview = DemPreview.Load(path!);
            var area = preview.Area;
            reply.Bounds = [area.South, area.West, area.North, area.East];
            // Uses the invariant culture, with at most one decimal in the cell size, so 12 prints
            // as "12" and 27.83 as "27.8".
            reply.Info = string.Format(CultureInfo.InvariantCulture, "{0}, {1:0.#} m cells, {2} × {3}, zone {4}",
                preview.Grid.Crs, preview.ResolutionMeters, preview.Grid.Columns, preview.Grid.Rows, preview.Zone);
        }
        catch (Exception error) when (error is DemFormatException or ArgumentException)
        {
            reply.Error = error.Message;
        }
        return reply;
    }

    /// <summary>The urban context of the processed area, as the create step would build it.</summary>
    private async Task<ContextMessage> ContextAsync(PanelSettings panel)
    {
        // The context is clipped to the processed area, so it needs a result.
        if (result == null)
            return new ContextMessage { Error = "Process an area before loading its context." };
        OsmContext found;
        try
        {
            // An OSM failure becomes the context reply's error; any other exception goes on to
            // HandleAsync.
            found = await FetchContextAsync(panel);
        }
        catch (OsmException error)
        {
            return new ContextMessage { Error = error.Message };
        }

        // Uses the result's zone and outline, as the create step does, so the preview matches what
        // will be built.
        var zone = result.Zone;
        var ring = Ring(result);
        // Buildings are prepared only when enabled, with the panel's estimate flag and height.
        var prisms = panel.Buildings
            ? BuildingPlanner.Prepare(found.Buildings, zone, ring, result.UtmGrid, panel.BuildingsEstimated, panel.BuildingHeight)
            : [];
        // The street layout is always built, because sidewalks come from it; the road output is
        // dropped below when Roads is off.
        var layout = StreetPlanner.Build(found.Roads, zone, ring, panel.Sidewalks, panel.SidewalkWidth);
        // Converts a UTM point back to geographic coordinates in [lon, lat] order, which is the
        // reverse of the page's [lat, lon] area points.
        double[] LonLat(Point2D p)
        {
            var point = CoordinateTransformer.ToGeographic(new UtmPoint(p.X, p.Y, zone));
            return [point.Longitude, point.Latitude];
        }
        // Each region becomes a list of rings, outer ring first and then its holes, each ring a
        // list of [lon, lat] points.
        double[][][][] Areas(List<StreetRegion> regions) =>
            regions.Select(r => new[] { r.Outer }.Concat(r.Holes).Select(line => line.Select(LonLat).ToArray()).ToArray()).ToArray();
        return new ContextMessage
        {
            Roads = panel.Roads ? Areas(layout.Roads) : [], Sidewalks = Areas(layout.Sidewalks),
            RoadArea = panel.Roads ? layout.RoadArea : 0, SidewalkArea = layout.SidewalkArea, RoadCount = layout.RoadCount,
            RoadsWithWidth = layout.RoadsWithWidth, MappedWalkways = layout.MappedWalkways,
            Items = prisms.Select(p => new BuildingInfo
            {
                Points = p.Outer.Select(LonLat).ToArray(), Height = p.Height, Estimated = p.Source == HeightSource.Estimated,
            }).ToArray(),
            Tagged = prisms.Count(p => p.Source == HeightSource.Tagged),
            Levels = prisms.Count(p => p.Source == HeightSource.Levels),
            Estimated = prisms.Count(p => p.Source == HeightSource.Estimated),
        };
    }

    /// <summary>The OpenStreetMap context of the processed area, fetched once per result.</summary>
    private async Task<OsmContext> FetchContextAsync(PanelSettings panel)
        => osmContext ??= await osm!.GetContextAsync(result!.Area, panel.BuildingHeight);

    /// <summary>The processed outline in UTM metres, as TerrainBuilder clips to it: the polygon, else the area's envelope.</summary>
    private static IReadOnlyList<Point2D> Ring(TopoResult topo)
    {
        // A polygon needs at least 3 points; otherwise the rectangle's four corners are returned
        // in the order SW, SE, NE, NW.
        if (topo.PolygonUtm is { Count: >= 3 })
            return topo.PolygonUtm;
        var envelope = topo.Area.GetUtmEnvelope(topo.Zone);
        return
        [
            new Point2D(envelope.MinEasting, envelope.MinNorthing), new Point2D(envelope.MaxEasting, envelope.MinNorthing),
            new Point2D(envelope.MaxEasting, envelope.MaxNorthing), new Point2D(envelope.MinEasting, envelope.MaxNorthing),
        ];
    }

    private async Task ProcessAsync(PageMessage message)
    {
        // A null or empty area gets an error and starts no run.
        if (message.Area is not { Length: > 0 })
        {
            Post(new ErrorMessage { Message = "Draw a rectangle or a polygon on the map first." });
            return;
        }

        var panel = message.Settings ?? ToPanel();
        // Each page point is [lat, lon], so p[0] is the latitude.
        var points = message.Area.Select(p => new GeoPoint(p[0], p[1])).ToList();
        var request = new TopoRequest { CellSize = panel.Cell, Contours = Contours(panel), ApiKey = settings.GetApiKey() };
        // Only the exact text "Polygon" makes a polygon. Any other shape, null included, uses the
        // bounds of all the points: corners [40.1, -3.7] and [40.2, -3.6] give south 40.1, west
        // -3.7, north 40.2, east -3.6.
        if (message.Shape == "Polygon")
            request.Polygon = new GeoPolygon(points);
        else
            request.Area = new GeoBounds(points.Min(p => p.Latitude), points.Min(p => p.Longitude),
                points.Max(p => p.Latitude), points.Max(p => p.Longitude));
        if (!string.IsNullOrWhiteSpace(panel.LocalFile))
            request.LocalFilePath = panel.LocalFile;
        // Looks up the chosen source code in the catalog. An unknown or null source falls back to
        // a suggestion from the area's bounds, or the polygon's bounds when there is no area.
        request.Source = DemCatalog.Find(panel.Source ?? "") ?? DemCatalog.SuggestFor(request.Area ?? request.Polygon.Bounds);
        // Saved before the run, so the settings persist even when the run fails.
        Save(panel, message.Shape);

        // Clears the old result and context first, so a failed or cancelled run leaves nothing for
        // Context or Create to use.
        result = null;
        osmContext = null;
        // Set before the await, so a Cancel message that arrives during the run reaches this
        // token.
        run = new CancellationTokenSource();
        try
        {
            // Relay forwards the pipeline's progress reports to the page.
            result = await new TopoPipeline(repository!).RunAsync(request, new Relay(this), run.Token);
        }
        finally
        {
            // Runs on success and on failure alike. An exception then goes on to HandleAsync's
            // ErrorMessage, and no ResultMessage is sent.
            run.Dispose();
            run = null;
        }

        var stats = result.Statistics;
        Post(new ResultMessage
        {
            Zone = result.Zone.ToString(), Source = result.Source?.Name ?? Path.GetFileName(result.SourceFilePath),
            Min = stats.MinElevation, Max = stats.MaxElevation, Points = stats.PointCount,
            Columns = stats.Columns, Rows = stats.Rows, Cell = stats.CellSize, Contours = stats.ContourCount,
            Masters = stats.MasterContourCount, Levels = stats.LevelCount, Warnings = result.Warnings.ToArray(),
        });
    }

    private async Task CreateAsync(PanelSettings panel)
    {
        if (result == null)
        {
            Post(new ErrorMessage { Message = "Process an area before creating." });
            return;
        }

        // OSM is fetched only when context is enabled and at least one of buildings, roads or
        // sidewalks is chosen. An OsmException here reaches HandleAsync, and Created is not
        // raised.
        var found = panel.UseContext && (panel.Buildings || panel.Roads || panel.Sidewalks) ? await FetchContextAsync(panel) : null;

        // A null shape keeps the saved shape.
        Save(panel, null);
        // Local time to the second, so two creates within the same second produce the same file
        // names.
        string name = "topomap-" + DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
        // The export folder is created only when an export is requested.
        if (panel.ExportDxf || panel.ExportCsv)
            Directory.CreateDirectory(exportFolder);
        var options = new CreateOptions
        {
            ToposolidTypeId = panel.TypeId,
            LevelId = panel.LevelId,
            ReferencePoint = Parse(panel.ReferencePoint, ReferencePointKind.Center),
            ElevationMode = Parse(panel.ElevationMode, ElevationMode.SubtractMinimum),
            Georeference = panel.Placement == Georeferenced,
            UseProjectCoordinates = panel.UseProjectCoordinates,
            NativeContours = panel.NativeContours,
            ModelLines = panel.ModelLines,
            Contours = Contours(panel),
            TerrainTolerance = panel.TerrainTolerance ?? settings.TerrainTolerance,
            UsePolyline = panel.Polyline,
            GroupLines = panel.GroupLines,
            Sectorize = panel.Sectorize,
            SectorCount = panel.SectorAuto ? 0 : panel.SectorCount,
            Buildings = panel.Buildings && found != null ? found.Buildings : [],
            IncludeEstimatedBuildings = panel.BuildingsEstimated,
            EstimatedBuildingHeight = panel.BuildingHeight,
            CreateRoads = panel.Roads,
            Roads = (panel.Roads || panel.Sidewalks) && found != null ? found.Roads : [],
            CreateSidewalks = panel.Sidewalks,
            SidewalkWidth = panel.SidewalkWidth,
            DxfPath = panel.ExportDxf ? Path.Combine(exportFolder, name + ".dxf") : null,
            CsvPath = panel.ExportCsv ? Path.Combine(exportFolder, name + ".csv") : null,
        };
        // The result is kept after this call, so a later Create can reuse it.
        Created?.Invoke(result, options);
    }

    /// <summary>
    /// Shared by ProcessAsync and CreateAsync, so both read the contour options the same way.
    /// </summary>
    private static ContourOptions Contours(PanelSettings panel) => new()
    {
        Interval = panel.Interval, MasterEvery = panel.MasterEvery, SmoothingIterations = panel.Smoothing,
        SimplifyTolerance = panel.Simplify, MinLength = panel.MinLength,
    };

    /// <summary>
    /// Null or unknown text gives the fallback. A numeric text parses as that number even when no
    /// member has it.
    /// </summary>
    private static T Parse<T>(string? text, T fallback) where T : struct, Enum
        => Enum.TryParse(text, out T value) ? value : fallback;

    /// <summary>The saved settings as the panel shows them; type and level are saved by name.</summary>
    private PanelSettings ToPanel() => new()
    {
        Source = settings.Source, Cell = settings.Cell, Interval = settings.Interval, MasterEvery = settings.MasterEvery,
        NativeContours = settings.NativeContours, ModelLines = settings.ModelLines, Polyline = settings.Polyline,
        GroupLines = settings.GroupLines, KeepDownloads = settings.KeepDownloads, Sectorize = settings.Sectorize,
        SectorCount = settings.SectorCount, SectorAuto = settings.SectorCount == 0, Smoothing = settings.Smoothing,
        Simplify = settings.Simplify, MinLength = settings.MinLength, TerrainTolerance = settings.TerrainTolerance,
        ElevationMode = settings.ElevationMode, ReferencePoint = settings.ReferencePoint, Placement = settings.Placement,
        TypeId = context.ToposolidTypes.FirstOrDefault(t => t.Name == settings.ToposolidType)?.Id
            ?? context.ToposolidTypes.FirstOrDefault()?.Id ?? 0,
        LevelId = context.Levels.FirstOrDefault(l => l.Name == settings.Level)?.Id ?? context.DefaultLevelId,
        Buildings = settings.Buildings, BuildingsEstimated = settings.IncludeEstimatedBuildings,
        BuildingHeight = settings.EstimatedBuildingHeight, Roads = settings.Roads, Sidewalks = settings.Sidewalks,
        SidewalkWidth = settings.SidewalkWidth,
    };

    /// <summary>
    /// Stores a panel in TopoSettings and writes the file on every call; a null panel does nothing.
    /// </summary>
    private void Save(PanelSettings? panel, string? shape)
    {
        if (panel == null)
            return;
        settings.Source = panel.Source!;
        settings.Cell = panel.Cell;
        settings.Interval = panel.Interval;
        settings.MasterEvery = panel.MasterEvery;
        settings.NativeContours = panel.NativeContours;
        settings.ModelLines = panel.ModelLines;
        settings.Polyline = panel.Polyline;
        settings.GroupLines = panel.GroupLines;
        settings.KeepDownloads = panel.KeepDownloads;
        settings.Sectorize = panel.Sectorize;
        // Auto is stored as 0, which ToPanel reads back as SectorAuto.
        settings.SectorCount = panel.SectorAuto ? 0 : panel.SectorCount;
        settings.Smoothing = panel.Smoothing;
        settings.Simplify = panel.Simplify;
        settings.MinLength = panel.MinLength;
        // For these four nullable texts and the tolerance, null keeps the saved value.
        settings.TerrainTolerance = panel.TerrainTolerance ?? settings.TerrainTolerance;
        settings.ElevationMode = panel.ElevationMode ?? settings.ElevationMode;
        settings.ReferencePoint = panel.ReferencePoint ?? settings.ReferencePoint;
        settings.Placement = panel.Placement ?? settings.Placement;
        // Ids are stored as names. An id the host no longer has leaves the saved name unchanged.
        settings.ToposolidType = context.ToposolidTypes.FirstOrDefault(t => t.Id == panel.TypeId)?.Name ?? settings.ToposolidType;
        settings.Level = context.Levels.FirstOrDefault(l => l.Id == panel.LevelId)?.Name ?? settings.Level;
        settings.Buildings = panel.Buildings;
        settings.IncludeEstimatedBuildings = panel.BuildingsEstimated;
        settings.EstimatedBuildingHeight = panel.BuildingHeight;
        settings.Roads = panel.Roads;
        settings.Sidewalks = panel.Sidewalks;
        settings.SidewalkWidth = panel.SidewalkWidth;
        settings.Shape = shape ?? settings.Shape;
        // A missing key leaves the saved one as it is; a blank one clears it.
        if (panel.ApiKey != null)
            settings.SetApiKey(panel.ApiKey);
        // Writes all settings to settingsPath on each save.
        settings.Save(settingsPath);
    }

    /// <summary>
    /// Parses UTF-8 JSON with DataContractJsonSerializer; malformed text throws, and HandleAsync
    /// reports it.
    /// </summary>
    private static T Read<T>(string json)
    {
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
        return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream)!;
    }

    /// <summary>
    /// Serializes to UTF-8 JSON text, used both for page messages and for window.json.
    /// </summary>
    private static string Json<T>(T value)
    {
        using var stream = new MemoryStream();
        new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// Each outgoing message is serialized and handed to the post delegate.
    /// </summary>
    private void Post<T>(T message) => post(Json(message));

    /// <summary>
    /// Adapts the pipeline's IProgress reports into ProgressMessage posts through the owning
    /// bridge.
    /// </summary>
    private sealed class Relay(MapBridge bridge) : IProgress<PipelineProgress>
    {
        public void Report(PipelineProgress value) => bridge.Post(new ProgressMessage
        {
            Stage = value.Stage.ToString(), Fraction = value.Fraction, Message = value.Message,
        });
    }
}
