/*
 * An immutable three-component point whose text form shows each coordinate with three decimals in
 * invariant culture.
 */
namespace CYMERIX.TopoMap.Core.Geo {
    using System.Globalization;

    public readonly struct Point3D {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3D(double x, double y, double z) {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3})", X, Y, Z);
    }
}
