using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace ContourExport;

/// <summary>
/// Plain data holder for one named outline, kept in both 3D points and 2D outer and hole points.
/// </summary>
internal sealed class PlanarOutline
{
    public string Name { get; set; }

    public List<Point3D> Points3D { get; set; }

    public IReadOnlyList<Point2D> OuterPoints { get; set; }

    public IReadOnlyList<Point2D> HolePoints { get; set; }
}
