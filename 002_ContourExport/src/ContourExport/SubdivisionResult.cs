using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ContourExport;

/// <summary>
/// Holds the subdivisions, outlines, messages and a count for one result.
/// </summary>
internal sealed class SubdivisionResult
{
    public List<Toposolid> Subdivisions { get; } = [];

    public List<PlanarOutline> Outlines { get; } = [];

    public List<string> Messages { get; } = [];

    public int Count { get; set; }

    /// <summary>Records how many outlines are planned, before any is built.</summary>
    public void Planned(int count) => Count = count;
}
