using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Triángulo de una red irregular (TIN) con la cota en cada vértice.</summary>
    public readonly struct TinTriangle
    {
        /// <summary>
        /// Plain container for one triangle with its three 3D vertices.
        /// </summary>
        public TinTriangle(Point3D a, Point3D b, Point3D c)
        {
            A = a;
            B = b;
            C = c;
        }

        public Point3D A { get; }
        public Point3D B { get; }
        public Point3D C { get; }
    }
}
