using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace ContourExport;

/// <summary>
/// Plain data holder for one named outline: its 3D points, its 2D outer points in model metres
/// and the same ring in UTM.
/// </summary>
internal sealed class PlanarOutline
{
    public string Name { get; set; }

    public List<Point3D> Points3D { get; set; }

    public IReadOnlyList<Point2D> OuterPoints { get; set; }

    public IReadOnlyList<Point2D> UtmRing { get; set; }
}
