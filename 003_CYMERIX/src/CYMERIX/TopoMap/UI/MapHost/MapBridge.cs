using System.Runtime.Serialization;

namespace CYMERIX.TopoMap.UI.MapHost;

/// <summary>
/// Serialised with DataContract rules, so each DataMember Name is the JSON key the map panel reads
/// and writes; renaming a property is safe, changing a Name breaks the panel and previously saved
/// settings.
/// </summary>
[DataContract]
public sealed class PanelSettings
{
    [DataMember(Name = "source")] public string? Source { get; set; }
    [DataMember(Name = "localFile")] public string? LocalFile { get; set; }
    /// <summary>
    /// Nullable so an absent cell size can be told apart from zero; a missing key deserialises to
    /// null, not to a value.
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
    [DataMember(Name = "sectorCount")] public int SectorCount { get; set; }
    [DataMember(Name = "sectorAuto")] public bool SectorAuto { get; set; }
    [DataMember(Name = "smoothing")] public int Smoothing { get; set; }
    [DataMember(Name = "simplify")] public double Simplify { get; set; }
    [DataMember(Name = "minLength")] public double MinLength { get; set; }
    /// <summary>
    /// Nullable like Cell, so an unset tolerance round-trips as null rather than as zero.
    /// </summary>
    [DataMember(Name = "terrainTolerance")] public double? TerrainTolerance { get; set; }
    [DataMember(Name = "elevationMode")] public string? ElevationMode { get; set; }
    [DataMember(Name = "referencePoint")] public string? ReferencePoint { get; set; }
    [DataMember(Name = "placement")] public string? Placement { get; set; }
    [DataMember(Name = "useProjectCoordinates")] public bool UseProjectCoordinates { get; set; }
    [DataMember(Name = "typeId")] public long TypeId { get; set; }
    [DataMember(Name = "levelId")] public long LevelId { get; set; }
    [DataMember(Name = "exportDxf")] public bool ExportDxf { get; set; }
    [DataMember(Name = "exportCsv")] public bool ExportCsv { get; set; }
    /// <summary>
    /// Carries the key in plain text inside the settings object; InitMessage separately reports
    /// only whether one exists through HasApiKey.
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
    /// Array length and order are not checked here; whatever the host fills in is passed to the
    /// panel unchanged.
    /// </summary>
    [DataMember(Name = "coverage")] public double[]? Coverage { get; set; }
}

[DataContract]
public sealed class ItemInfo
{
    [DataMember(Name = "id")] public long Id { get; set; }
    [DataMember(Name = "name")] public string? Name { get; set; }
}

[DataContract]
public sealed class InitMessage
{
    /// <summary>
    /// Defaults to the init message tag, so a freshly constructed message already identifies itself
    /// to the panel without the caller setting Type.
    /// </summary>
    [DataMember(Name = "type")] public string Type { get; set; } = MapProtocol.Init;
    [DataMember(Name = "host")] public string? Host { get; set; }
    [DataMember(Name = "sources")] public SourceInfo[]? Sources { get; set; }
    [DataMember(Name = "types")] public ItemInfo[]? Types { get; set; }
    [DataMember(Name = "levels")] public ItemInfo[]? Levels { get; set; }
    /// <summary>
    /// Plain long, so when no default exists it is sent as zero rather than omitted; the panel
    /// cannot tell that apart from an id of zero.
    /// </summary>
    [DataMember(Name = "defaultTypeId")] public long DefaultTypeId { get; set; }
    [DataMember(Name = "defaultLevelId")] public long DefaultLevelId { get; set; }
    [DataMember(Name = "hasApiKey")] public bool HasApiKey { get; set; }
    [DataMember(Name = "settings")] public PanelSettings? Settings { get; set; }
    [DataMember(Name = "shape")] public string? Shape { get; set; }
    [DataMember(Name = "project")] public ProjectCoordinatesInfo? Project { get; set; }
    [DataMember(Name = "sectorPoints")] public int SectorPoints { get; set; }
    [DataMember(Name = "sectorAutoPoints")] public int SectorAutoPoints { get; set; }
    [DataMember(Name = "needsOnboarding")] public bool NeedsOnboarding { get; set; }
    [DataMember(Name = "license")] public LicenseMessage? License { get; set; }
}

[DataContract]
public sealed class ProjectCoordinatesInfo
{
    /// <summary>
    /// Value types here always serialise, so Easting, Northing, Elevation and Angle go out as zero
    /// even when HasShared is false.
    /// </summary>
    [DataMember(Name = "hasShared")] public bool HasShared { get; set; }
    [DataMember(Name = "byTopoMap")] public bool ByTopoMap { get; set; }
    [DataMember(Name = "zone")] public string? Zone { get; set; }
    [DataMember(Name = "easting")] public double Easting { get; set; }
    [DataMember(Name = "northing")] public double Northing { get; set; }
    [DataMember(Name = "elevation")] public double Elevation { get; set; }
    [DataMember(Name = "angle")] public double Angle { get; set; }
    [DataMember(Name = "date")] public string? Date { get; set; }
}
