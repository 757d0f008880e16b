using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Placement;

namespace CYMERIX.TopoMap.UI.Creation;

/// <summary>Display item carrying the live element id behind a picked entry
/// (ToString delegates to the name so plain-named comboboxes keep working).</summary>
public sealed class NamedItem
{
    /// <summary>
    /// Id and Name are set only here, so an item cannot change after it is placed in a list.
    /// </summary>
    public NamedItem(long id, string name) { Id = id; Name = name; }
    public long Id { get; }
    public string Name { get; }
    /// <summary>
    /// Returning Name lets controls that show plain strings display the entry while Id still
    /// travels with the selection.
    /// </summary>
    public override string ToString() => Name;
}

/// <summary>Live Revit document context: host identity, existing
/// Toposolid types and level names, and the default level id.</summary>
public sealed class RevitContext
{
    public string? HostInfo { get; set; }
    /// <summary>
    /// Starts as empty lists, not null, so callers can enumerate without a null check.
    /// </summary>
    public IList<NamedItem> ToposolidTypes { get; set; } = new List<NamedItem>();
    public IList<NamedItem> Levels { get; set; } = new List<NamedItem>();
    /// <summary>
    /// Zero when no default level has been assigned.
    /// </summary>
    public long DefaultLevelId { get; set; }

    /// <summary>Revit project coordinates.</summary>
    public ProjectCoordinates Coordinates { get; set; } = new();
}

/// <summary>The Revit project's shared-coordinate placement: zone, grid
/// origin (Easting/Northing, meters), elevation, and true-north angle.</summary>
public sealed class ProjectCoordinates
{
    /// <summary>
    /// HasSharedCoordinates and SetByTopoMap are separate flags, so both can be checked
    /// independently.
    /// </summary>
    public bool HasSharedCoordinates { get; set; }
    public bool SetByTopoMap { get; set; }
    public string? Zone { get; set; }
    public double Easting { get; set; }
    public double Northing { get; set; }
    public double Elevation { get; set; }
    public double AngleDegrees { get; set; }
    public string? Date { get; set; }
}

/// <summary>Create-page options and the values the user confirmed in
/// the form.</summary>
public sealed class CreateOptions
{
    /// <summary>
    /// Element ids default to 0 until the form assigns a chosen type and level.
    /// </summary>
    public long ToposolidTypeId { get; set; }
    public long LevelId { get; set; }
    public ReferencePointKind ReferencePoint { get; set; }
    public ElevationMode ElevationMode { get; set; }
    public bool Georeference { get; set; }
    public bool UseProjectCoordinates { get; set; }
    /// <summary>Write the live topography as native Revit contour lines.
    /// Default on.</summary>
    public bool NativeContours { get; set; } = true;
    /// <summary>Write contour model lines.</summary>
    public bool ModelLines { get; set; }
    public ContourOptions Contours { get; set; } = new();
    /// <summary>Tolerance (meters) for terrain points.</summary>
    public double TerrainTolerance { get; set; } = 0.05;
    public bool UsePolyline { get; set; } = true;
    public bool GroupLines { get; set; } = true;
    public bool Sectorize { get; set; }
    /// <summary>
    /// SectorCount and SectorMaxPoints default to 0 even though Sectorize may be switched on.
    /// </summary>
    public int SectorCount { get; set; }
    public int SectorMaxPoints { get; set; }
    /// <summary>
    /// Master lines default to a heavier weight (3) than minor lines (1).
    /// </summary>
    public int MasterLineWeight { get; set; } = 3;
    public int MinorLineWeight { get; set; } = 1;

    // ---- Buildings (context) --------------------------------------
    public IReadOnlyList<BuildingFootprint> Buildings { get; set; } = new List<BuildingFootprint>();
    public bool IncludeEstimatedBuildings { get; set; } = true;
    public double EstimatedBuildingHeight { get; set; } = 6;

    // ---- Context (roads, sidewalks, native conversion) -------------
    public IReadOnlyList<RoadLine> Roads { get; set; } = new List<RoadLine>();
    public bool CreateRoads { get; set; } = true;
    public bool CreateSidewalks { get; set; } = true;
    /// <summary>Sidewalk band width (m).</summary>
    public double SidewalkWidth { get; set; } = 2;

    // ---- Artifacts transferred to Revit ---------------------------
    public string? DxfPath { get; set; }
    public string? CsvPath { get; set; }
}
