using Autodesk.Revit.DB;
using CYMERIX.TopoMap.Core.Geo;

namespace ContourExport;

/// <summary>Converts metres to the model's internal length unit (feet) and back.</summary>
internal static class UnitConverter
{
    private const double MetersPerFoot = 0.3048;

    public static double MetersToInternal(double meters) => meters / MetersPerFoot;

    public static double InternalToMeters(double feet) => feet * MetersPerFoot;

    public static XYZ ToXYZ(Point3D point) =>
        new(MetersToInternal(point.X), MetersToInternal(point.Y), MetersToInternal(point.Z));
}
