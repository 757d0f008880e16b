using Autodesk.Revit.DB;
using CYMERIX.TopoMap.Core.Geo;

namespace ContourExport;

/// <summary>A named check point (model metres) and the toposolid surface height found under it.</summary>
internal sealed class ContourPoint
{
    private readonly double? surfaceElevation;

    public ContourPoint(string name, Point3D point, double? surfaceElevation)
    {
        Name = name;
        Point = point;
        this.surfaceElevation = surfaceElevation;
    }

    public string Name { get; }

    public Point3D Point { get; }

    /// <summary>Surface height minus the point's height in metres; null where no surface covers the point.</summary>
    public double? GetRelativeElevation() => surfaceElevation - Point.Z;
}

/// <summary>Measures the built toposolid surfaces under check points.</summary>
internal static partial class ContourBuilder
{
    public static List<ContourPoint> MeasureSurface(IEnumerable<Element> elements, IEnumerable<KeyValuePair<string, Point3D>> samples)
    {
        List<XYZ[]> triangles = TinMeshBuilder.TopTriangles(elements).ToList();
        return samples.Select(sample => new ContourPoint(sample.Key, sample.Value, SurfaceAt(triangles,
            UnitConverter.MetersToInternal(sample.Value.X), UnitConverter.MetersToInternal(sample.Value.Y)))).ToList();
    }

    /// <summary>Interpolates the height of the first triangle whose plan contains (x, y), in metres.</summary>
    private static double? SurfaceAt(List<XYZ[]> triangles, double x, double y)
    {
        foreach (XYZ[] t in triangles)
        {
            double denominator = (t[1].Y - t[2].Y) * (t[0].X - t[2].X) + (t[2].X - t[1].X) * (t[0].Y - t[2].Y);
            if (Math.Abs(denominator) < 1e-12)
                continue;

            double a = ((t[1].Y - t[2].Y) * (x - t[2].X) + (t[2].X - t[1].X) * (y - t[2].Y)) / denominator;
            double b = ((t[2].Y - t[0].Y) * (x - t[2].X) + (t[0].X - t[2].X) * (y - t[2].Y)) / denominator;
            double c = 1 - a - b;
            // A point on a shared edge belongs to either triangle; the small slack keeps it inside.
            if (a >= -1e-9 && b >= -1e-9 && c >= -1e-9)
                return UnitConverter.InternalToMeters(a * t[0].Z + b * t[1].Z + c * t[2].Z);
        }
        return null;
    }
}
