// Local stand-in of the web services the Core reaches, for running and testing on this machine (not
// the real services). Start: dotnet WebServices.dll --urls http://127.0.0.1:5087, then set
// CYMERIX_TOPOMAP_SERVICES=http://127.0.0.1:5087/ so that the Core sends https://host/path to
// http://127.0.0.1:5087/host/path. Elevations come from one terrain function; a tile whose centre
// lies in the sea below does not exist (404). The OpenTopography API key it accepts is ApiKey.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Updates;

const string ApiKey = "stand-in-opentopography-key";
// Sea as boxes (south, west, north, east): off Valencia, off Cape Hatteras, off Natal.
double[][] sea = { new[] { 36.0, 0, 42, 5 }, new[] { 30.0, -75, 40, -60 }, new[] { -10.0, -36, 0, -20 } };
var inv = CultureInfo.InvariantCulture;
var tiles = new ConcurrentDictionary<string, byte[]>();
var elements = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "overpass.json")))!["elements"]!.AsArray();
var places = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "gazetteer.tsv"))
    .Where(l => !l.StartsWith('#')).Select(l => l.Split('\t')).ToArray();

var app = WebApplication.Create(args);

app.MapGet("/portal.opentopography.org/API/globaldem", (HttpRequest req) =>
{
    string? key = req.Query["API_Key"];
    if (string.IsNullOrEmpty(key))
        return Error(401, "Error: Access to RESTful API now requires an API key. Request one at myOpenTopo.");
    if (key != ApiKey)
        return Error(401, "Error: Invalid API key.");
    DemSource? source = DemCatalog.Find(req.Query["demtype"].ToString());
    if (source is null || !source.OnOpenTopography)
        return Error(400, "Error: Unknown demtype.");
    double[] b = new[] { "south", "west", "north", "east" }
        .Select(k => double.TryParse(req.Query[k], NumberStyles.Float, inv, out double v) ? v : double.NaN).ToArray();
    if (!(b[0] < b[2] && b[1] < b[3]) || req.Query["outputFormat"] != "GTiff")
        return Error(400, "Error: The bounds or the output format are not valid.");
    // One arc second is about 30 m: the cell follows the DEM type's resolution.
    double cell = source.ResolutionMeters / 30 / 3600;
    return Results.File(GeoTiff(b[1], b[2], (int)Math.Ceiling((b[3] - b[1]) / cell), (int)Math.Ceiling((b[2] - b[0]) / cell), cell), "image/tiff");
});

// Tiles by the names the tile sets ask for: Copernicus and USGS 1°, ANADEM 6° by 8° (zone and band).
app.MapGet("/opentopography.s3.sdsc.edu/raster/{set}/{folder}/{file}", (string folder, string file) =>
{
    Match m = Regex.Match(file, @"^Copernicus_DSM_COG_\d+_([NS])(\d\d)_00_([EW])(\d{3})_00_DEM\.tif$");
    return !m.Success || file != folder + ".tif" ? Results.NotFound()
        : Tile(file, Signed(m, 1), Signed(m, 3), 1, 1);
});
app.MapGet("/prd-tnm.s3.amazonaws.com/StagedProducts/Elevation/13/TIFF/current/{folder}/{file}", (string folder, string file) =>
{
    Match m = Regex.Match(file, @"^USGS_13_([ns])(\d\d)([ew])(\d{3})\.tif$");
    return !m.Success || file != "USGS_13_" + folder + ".tif" ? Results.NotFound()
        : Tile(file, Signed(m, 1) - 1, Signed(m, 3), 1, 1);
});
app.MapGet("/metadados.snirh.gov.br/files/anadem_v1_tiles/{file}", (string file) =>
{
    Match m = Regex.Match(file, @"^(\d+)([C-HJ-NP-X])\.tif$");
    return !m.Success ? Results.NotFound()
        : Tile(file, -80 + 8 * "CDEFGHJKLMNPQRSTUVWX".IndexOf(m.Groups[2].Value), int.Parse(m.Groups[1].Value) * 6 - 186, 8, 6);
});

// Overpass: every `type["key"~"regex"](s,w,n,e)` statement of the query selects the data file's
// elements of that type with that tag and a node in the box.
app.MapPost("/{host}/api/interpreter", async (HttpRequest req) =>
{
    string query = (await req.ReadFormAsync())["data"].ToString();
    var found = new JsonArray();
    foreach (Match s in Regex.Matches(query, @"(way|relation)\[""([^""]+)""(?:~""([^""]*)"")?\]\(([^)]*)\)"))
    {
        double[] box = s.Groups[4].Value.Split(',').Select(v => double.Parse(v, inv)).ToArray();
        foreach (JsonNode e in elements.Select(e => e!))
        {
            string? value = e["tags"]?[s.Groups[2].Value]?.GetValue<string>();
            var nodes = (e["geometry"]?.AsArray() ?? new JsonArray())
                .Concat(e["members"]?.AsArray().SelectMany(mb => mb!["geometry"]!.AsArray()) ?? Enumerable.Empty<JsonNode?>());
            if ((string?)e["type"] == s.Groups[1].Value && value != null
                && (!s.Groups[3].Success || Regex.IsMatch(value, s.Groups[3].Value))
                && nodes.Any(p => (double)p!["lat"]! >= box[0] && (double)p["lon"]! >= box[1] && (double)p["lat"]! <= box[2] && (double)p["lon"]! <= box[3])
                && !found.Any(f => (long)f!["id"]! == (long)e["id"]! && (string?)f["type"] == (string?)e["type"]))
                found.Add(e.DeepClone());
        }
    }
    return Results.Text(new JsonObject { ["version"] = 0.6, ["elements"] = found }.ToJsonString(), "application/json");
});

// Nominatim: the gazetteer's places whose name holds every word of the query (case and accents aside).
app.MapGet("/nominatim.openstreetmap.org/search", (string q) => Results.Json(places
    .Where(p => q.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w =>
        inv.CompareInfo.IndexOf(p[0], w, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0))
    .Select(p => new { display_name = p[0], lat = p[1], lon = p[2], boundingbox = p[3..] })));

// The update feed, signed with the key pair whose public half is built into the product; under
// /forged/ the same feed signed with a key of its own, which the product must refuse.
var forged = ECDsa.Create(ECCurve.NamedCurves.nistP256).ExportParameters(true);
app.MapGet("/www.vendor.example/topomap/update.json", () => Results.Text(Feed(
    "xvJMYlkMzIueurJH9hF2FmljZW+G//xnvG3gNhAIZYg=", "Yjzxfp75F36ayLyCh+3YqOGHOQAqgiWrZeiMnYoNLHE=",
    "G9BimGGPI/IjZ96ent2Dqg9Z7XN5aN1wEICq3tvklDw="), "application/json"));
app.MapGet("/forged/www.vendor.example/topomap/update.json", () => Results.Text(Feed(
    Convert.ToBase64String(forged.Q.X!), Convert.ToBase64String(forged.Q.Y!), Convert.ToBase64String(forged.D!)), "application/json"));

app.Run();

IResult Error(int status, string message) => Results.Json(new { error = message }, statusCode: status);

double Signed(Match m, int group) =>
    int.Parse(m.Groups[group + 1].Value) * ("SWsw".Contains(m.Groups[group].Value) ? -1 : 1);

// A tile of 600 cells across, with HTTP Range support; none where its centre is sea.
IResult Tile(string name, double south, double west, double height, double width)
{
    double lat = south + height / 2, lon = west + width / 2;
    if (sea.Any(s => lat >= s[0] && lon >= s[1] && lat <= s[2] && lon <= s[3]))
        return Results.NotFound();
    double cell = width / 600;
    byte[] bytes = tiles.GetOrAdd(name, _ => GeoTiff(west, south + height, 600, (int)Math.Round(height / cell), cell));
    return Results.File(bytes, "image/tiff", enableRangeProcessing: true);
}

// Rolling hills everywhere: a wave of 0.1° each way, 150 m either side of 400 m.
byte[] GeoTiff(double west, double north, int columns, int rows, double cell)
{
    var values = new float[columns * rows];
    for (int r = 0; r < rows; r++)
        for (int c = 0; c < columns; c++)
            values[r * columns + c] = (float)(400 + 150 * Math.Sin((north - (r + 0.5) * cell) * Math.PI / 0.05)
                * Math.Cos((west + (c + 0.5) * cell) * Math.PI / 0.05));
    string path = Path.GetTempFileName();
    try
    {
        GeoTiffWriter.Write(new ElevationGrid(columns, rows, values, RasterCrs.Wgs84Geographic, west, north, cell, cell), path);
        return File.ReadAllBytes(path);
    }
    finally { File.Delete(path); }
}

// A manifest one minor version past the Core's own.
string Feed(string x, string y, string d)
{
    Version v = typeof(UpdateFeed).Assembly.GetName().Version!;
    string next = new Version(v.Major, v.Minor + 1, 0).ToString();
    return UpdateFeed.Sign(new UpdateManifest
    {
        Version = next,
        Date = DateTime.UtcNow.ToString("yyyy-MM-dd", inv),
        Notes = new[] { "Version " + next + " of the stand-in feed." },
        Url = UpdateFeed.BaseUrl + "TopoMap-" + next + ".zip",
        Page = UpdateFeed.BaseUrl + next + "/",
    }, x, y, d);
}
