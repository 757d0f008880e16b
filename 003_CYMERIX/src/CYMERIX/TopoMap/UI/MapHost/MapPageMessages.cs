using System.Runtime.Serialization;

namespace CYMERIX.TopoMap.UI.MapHost;

/// <summary>
/// Serialization contracts for map-page → app messages. Every message
/// carries a <c>type</c> discriminator serialized via <c>[DataMember(Name)]</c>
/// (the documented .NET DataContract name override).
/// </summary>

/// <summary>A semantic line record reported by the map page: line number,
/// written coordinate text, parsed first/second, and diagnostics.</summary>
[DataContract]
public sealed class CoordRowInfo
{
    /// <summary>
    /// The DataMember Name strings, not the property names, are the JSON keys shared with the map
    /// page. Renaming a property is harmless, but changing a Name breaks the contract silently.
    /// </summary>
    [DataMember(Name = "line")] public int Line { get; set; }
    [DataMember(Name = "label")] public string? Label { get; set; }
    /// <summary>
    /// Short wire keys "a" and "b" map to First and Second. Both stay raw text, so parsing and
    /// validation belong to whoever reads them.
    /// </summary>
    [DataMember(Name = "a")] public string? First { get; set; }
    [DataMember(Name = "b")] public string? Second { get; set; }
    [DataMember(Name = "ok")] public bool Ok { get; set; }
    [DataMember(Name = "error")] public string? Error { get; set; }
}

[DataContract]
public sealed class CoordsMessage
{
    /// <summary>
    /// Type is initialized to its discriminator constant, so a newly constructed message already
    /// names its kind. The map page must send the same string under the "type" key.
    /// </summary>
    [DataMember(Name = "type")] public string Type { get; set; } = MapMessageTypes.Coords;
    [DataMember(Name = "purpose")] public string? Purpose { get; set; }
    [DataMember(Name = "rows")] public CoordRowInfo[]? Rows { get; set; }
    /// <summary>
    /// Jagged array with one inner array per point. It stays null when the page omits "points".
    /// </summary>
    [DataMember(Name = "points")] public double[][]? Points { get; set; }
    [DataMember(Name = "zone")] public string? Zone { get; set; }
    [DataMember(Name = "file")] public string? File { get; set; }
    [DataMember(Name = "error")] public string? Error { get; set; }
}

/// <summary>One extracted building footprint for native rendering.</summary>
[DataContract]
public sealed class BuildingInfo
{
    /// <summary>[point] = [lon, lat], like the roads.</summary>
    [DataMember(Name = "pts")] public double[][]? Points { get; set; }
    /// <summary>
    /// A missing "h" deserializes to 0 because Height is a non-nullable double. Read Estimated to
    /// tell whether the value came from an estimate.
    /// </summary>
    [DataMember(Name = "h")] public double Height { get; set; }
    [DataMember(Name = "est")] public bool Estimated { get; set; }
}

/// <summary>Context geometry extracted for the current downloaded area:
/// WGS84 road/sidewalk areas, building footprints, counts, and
/// any failure kept contained from the map.</summary>
[DataContract]
public sealed class ContextMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapMessageTypes.Context;
    /// <summary>[area][ring][point] = [lon, lat]; ring 0 is the outline, the others its holes.</summary>
    [DataMember(Name = "roads")] public double[][][][]? Roads { get; set; }
    /// <summary>
    /// Same [area][ring][point] = [lon, lat] layout as Roads.
    /// </summary>
    [DataMember(Name = "sidewalks")] public double[][][][]? Sidewalks { get; set; }
    /// <summary>
    /// RoadArea and SidewalkArea default to 0 when absent, like the count fields below.
    /// </summary>
    [DataMember(Name = "roadArea")] public double RoadArea { get; set; }
    [DataMember(Name = "sidewalkArea")] public double SidewalkArea { get; set; }
    [DataMember(Name = "roadCount")] public int RoadCount { get; set; }
    [DataMember(Name = "roadsWithWidth")] public int RoadsWithWidth { get; set; }
    [DataMember(Name = "mappedWalkways")] public int MappedWalkways { get; set; }
    [DataMember(Name = "items")] public BuildingInfo[]? Items { get; set; }
    [DataMember(Name = "tagged")] public int Tagged { get; set; }
    /// <summary>Buildings that carry parsed height/levels data.</summary>
    [DataMember(Name = "levels")] public int Levels { get; set; }
    /// <summary>Buildings whose height was estimated.</summary>
    [DataMember(Name = "estimated")] public int Estimated { get; set; }
    /// <summary>
    /// A failure arrives as data in this field rather than as an exception, so the geometry fields
    /// may be null alongside it.
    /// </summary>
    [DataMember(Name = "error")] public string? Error { get; set; }
    [DataMember(Name = "needsPro")] public bool NeedsPro { get; set; }
}

/// <summary>In-app update check: current version vs latest.</summary>
[DataContract]
public sealed class UpdateMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapMessageTypes.Update;
    [DataMember(Name = "version")] public string? Version { get; set; }
    [DataMember(Name = "current")] public string? Current { get; set; }
    [DataMember(Name = "date")] public string? Date { get; set; }
    [DataMember(Name = "notes")] public string[]? Notes { get; set; }
    [DataMember(Name = "critical")] public bool Critical { get; set; }
    [DataMember(Name = "page")] public string? Page { get; set; }
}

/// <summary>Custom-titlebar window state: whether the window is maximized,
/// so the titlebar maximize button can show the restore glyph.</summary>
[DataContract]
public sealed class WindowStateMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapMessageTypes.WindowState;
    /// <summary>
    /// Absent on the wire means not maximized, since bool defaults to false.
    /// </summary>
    [DataMember(Name = "maximized")] public bool Maximized { get; set; }
}

/// <summary>Local-file loading result (map → app). Success carries the
/// path + friendly summary; errors carry a message.</summary>
[DataContract]
public sealed class LocalFileMessage
{
    [DataMember(Name = "type")] public string Type { get; set; } = MapMessageTypes.LocalFile;
    [DataMember(Name = "path")] public string? Path { get; set; }
    [DataMember(Name = "name")] public string? Name { get; set; }
    [DataMember(Name = "info")] public string? Info { get; set; }
    [DataMember(Name = "error")] public string? Error { get; set; }
    /// <summary>Local bounds for zooming the map after a load.</summary>
    [DataMember(Name = "bounds")] public double[]? Bounds { get; set; }
}
