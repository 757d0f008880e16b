namespace ContourExport;

/// <summary>
/// What the road and sidewalk subdivisions came to, for the report; SectorTimings and
/// FailureDetails are created empty and cannot be replaced.
/// </summary>
internal sealed class ContourRequest
{
    public int RoadCount { get; set; }
    public int SidewalkCount { get; set; }
    public int FailedRegionCount { get; set; }
    public double RoadArea { get; set; }
    public double SidewalkArea { get; set; }
    public string? AsphaltMaterialName { get; set; }
    public List<string> SectorTimings { get; } = [];
    public List<string> FailureDetails { get; } = [];
    public string? SidewalkMaterialName { get; set; }
}
