using System.Collections.Generic;

namespace CYMERIX.TopoMap.Core
{
    /// <summary>
    /// Texts of the core: <see cref="Get"/> by key for the raster and contour code,
    /// <see cref="Default"/> for settings, paths and updates.
    /// </summary>
    internal sealed class Strings
    {
        public static readonly Strings Default = new Strings();

        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["err.readonlystream"] = "The DEM stream is read-only.",
            ["err.urlstatus"] = "{0}: the server answered HTTP {1}.",
            ["err.norange"] = "{0}: the server does not support byte ranges.",
            ["err.download"] = "The download failed.",
            ["err.contours"] = "contours",
            ["err.polypoly"] = "The clipping polygon needs at least three points.",
            ["err.polypolyparam"] = "polygon",
            ["err.grid"] = "grid",
            ["err.options"] = "options",
            ["err.orsep"] = "; ",
            ["err.levellimit"] = "An interval of {0} m gives {1} contour levels over a relief of {2:0.##} m; at most {3} are allowed. Use a larger interval.",
            ["err.points"] = "points",
            ["rastercrs.datum.wgs84"] = "WGS 84",
            ["rastercrs.datum.sirgas2000"] = "SIRGAS 2000",
            ["rastercrs.datum.nad83"] = "NAD83",
            ["misc.epsg"] = "EPSG:",
            ["rastercrs.noepsg"] = "no EPSG",
            ["rastercrs.utmsep"] = " / UTM zone ",
            ["rastercrs.close"] = ")",
            ["rastercrs.geographic"] = " geographic (",
        };

        /// <summary>The text under <paramref name="key"/>; the key itself when there is none.</summary>
        public static string Get(string key) => Texts.TryGetValue(key, out string text) ? text : key;

        public string EntropyText() => "CYMERIX.TopoMap.ApiKey";
        public string ProtectDescription() => "CYMERIX TopoMap API key";
        public string ConfiguredFeedUrl() => FeedUrl();
        public string FeedUrl() => Updates.UpdateFeed.BaseUrl + "update.json";
        public string InvalidVersionMessage() => "The manifest version is not a valid version: ";
        public string InvalidUrlMessage() => "The manifest URL must lie under " + Updates.UpdateFeed.BaseUrl;
        public string EnvelopeStart() => "{\"manifest\":\"";
        public string EnvelopeMiddle() => "\",\"signature\":\"";
        public string EnvelopeEnd() => "\"}";
        public string MalformedJsonMessage() => "The update feed is not valid JSON.";
        public string MalformedEncodingMessage() => "The update feed is not valid Base64.";
        public string BadSignatureMessage() => "The update feed's signature does not verify.";
        public string InvalidManifestMessage() => "The update manifest names another product or an invalid version.";
        public string UnknownVersion() => "0.0.0";
        public string HexSeparator() => "-";
        public string UserAgentPrefix() => "CYMERIX-TopoMap/";
        public string TimestampQuery() => "?t=";
        public string TimestampFormat() => "yyyyMMddHHmmss";
        public string MigrationNoteHead() => "Copied from ";
        public string MigrationNoteMiddle() => " on ";
        public string MigrationDateFormat() => "yyyy-MM-dd HH:mm:ss";
        public string MigrationNoteTail() => ". The old folder was left in place.";
        public string BrowserDataFolder() => "WebView2";
        public string EmptyFolderMessage() => "The folder path is empty.";
        public string FolderParameterName() => "folder";
    }
}
