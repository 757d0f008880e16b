using Autodesk.Revit.DB;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Placement;

namespace ContourExport;

/// <summary>Reads the triangulated top faces of built toposolids.</summary>
internal static class TinMeshBuilder
{
    /// <summary>The top-face triangles in UTM metres with real elevations.</summary>
    public static List<TinTriangle> BuildTriangles(IEnumerable<Element> elements, ModelPlacement placement)
    {
        return TopTriangles(elements)
            .Select(t => new TinTriangle(ToUtm(t[0], placement), ToUtm(t[1], placement), ToUtm(t[2], placement)))
            .ToList();
    }

    /// <summary>The top-face triangles in model coordinates (feet), three vertices each.</summary>
    internal static IEnumerable<XYZ[]> TopTriangles(IEnumerable<Element> elements)
    {
        foreach (HostObject host in elements.OfType<HostObject>())
        {
            foreach (Reference reference in HostObjectUtils.GetTopFaces(host))
            {
                if (host.GetGeometryObjectFromReference(reference) is not Face face)
                    continue;

                Mesh mesh = face.Triangulate();
                for (int index = 0; index < mesh.NumTriangles; index++)
                {
                    MeshTriangle triangle = mesh.get_Triangle(index);
                    yield return [triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2)];
                }
            }
        }
    }

    private static Point3D ToUtm(XYZ point, ModelPlacement placement)
    {
        Point2D utm = placement.ToUtm(UnitConverter.InternalToMeters(point.X), UnitConverter.InternalToMeters(point.Y));
        return new Point3D(utm.X, utm.Y, placement.ToRealElevation(UnitConverter.InternalToMeters(point.Z)));
    }
}
