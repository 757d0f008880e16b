namespace CYMERIX.TopoMap.Revit.Builders;

/// <summary>
/// How contour lines are drawn as model curves: curve shape, grouping and line weights.
/// </summary>
public sealed class ContourBuildOptions
{
    public ContourCurveMode Mode { get; set; }

    /// <summary>Put the created curves into one group.</summary>
    public bool Group { get; set; }

    public int MasterLineWeight { get; set; }

    public int MinorLineWeight { get; set; }

    /// <summary>Smallest spacing, in metres, between the points a spline goes through.</summary>
    public double SplineMinSpacingMeters { get; set; }
}
