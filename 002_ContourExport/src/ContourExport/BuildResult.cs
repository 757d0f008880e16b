/*
 * Holds the counts, style names, group outcome and surviving curve ids gathered by one
 * BuildContours run, for the caller to report.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ContourExport;

internal sealed class BuildResult
{
    public int ContoursWithCurves { get; set; }

    public int CreatedCurveCount { get; set; }

    public int SketchPlaneCount { get; set; }

    public int SegmentFallbackCount { get; set; }

    public int SkippedCount { get; set; }

    public int TotalCurveCount { get; set; }

    public int FailedCount { get; set; }

    public List<string> CreatedStyleNames { get; } = new List<string>();

    public string GroupName { get; set; }

    public bool GroupFailed { get; set; }

    /// <summary>
    /// False when the main transaction did not commit; CreatedCurveCount then stays zero and
    /// GroupedElementIds stays empty.
    /// </summary>
    public bool Committed { get; set; }

    public List<ElementId> GroupedElementIds { get; } = new List<ElementId>();
}
