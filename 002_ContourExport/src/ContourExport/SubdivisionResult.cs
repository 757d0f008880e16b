using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ContourExport;

/// <summary>
/// Holds the toposolids built, their outlines, messages and the planned count.
/// </summary>
internal sealed class SubdivisionResult
{
    public List<Toposolid> Toposolids { get; } = [];

    public List<PlanarOutline> Outlines { get; } = [];

    public List<string> Messages { get; } = [];

    public int Count { get; set; }

    /// <summary>Records how many outlines are planned, before any is built.</summary>
    public void Planned(int count) => Count = count;
}
