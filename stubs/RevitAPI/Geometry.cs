// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
// Lengths are feet. Curves are bound; At(t) evaluates at the normalised parameter t in 0..1.
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.DB;

public class XYZ(double x, double y, double z)
{
    public static XYZ Zero { get; } = new(0, 0, 0);
    public static XYZ BasisZ { get; } = new(0, 0, 1);
    public double X { get; } = x;
    public double Y { get; } = y;
    public double Z { get; } = z;

    public double DistanceTo(XYZ source) => Math.Sqrt(Dot3(this, source));
    internal double PlanDistanceTo(XYZ o) => Math.Sqrt((X - o.X) * (X - o.X) + (Y - o.Y) * (Y - o.Y));
    internal XYZ Mix(double a, XYZ o, double b) => new(X * a + o.X * b, Y * a + o.Y * b, Z * a + o.Z * b);
    internal double Dot(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
    static double Dot3(XYZ a, XYZ b) { var d = a.Mix(1, b, -1); return d.Dot(d); }
}

public abstract class Curve
{
    internal const double Tol = 1.0 / 384; // shortest curve: 1/32 inch

    // Points that span the curve's plane (end points or control points).
    internal abstract IList<XYZ> Pts { get; }
    internal abstract XYZ At(double t);
    internal abstract (double Lo, double Hi) Range { get; }

    public XYZ Evaluate(double parameter, bool normalized)
    {
        var (lo, hi) = Range;
        return At(normalized ? parameter : (parameter - lo) / (hi - lo));
    }
}

public class Line : Curve
{
    readonly XYZ a, b;
    Line(XYZ p, XYZ q) { a = p; b = q; }

    public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) =>
        endpoint1.DistanceTo(endpoint2) < Tol ? throw Arg("Curve length is too small.") : new(endpoint1, endpoint2);

    internal override IList<XYZ> Pts => [a, b];
    internal override XYZ At(double t) => a.Mix(1 - t, b, t);
    internal override (double Lo, double Hi) Range => (0, a.DistanceTo(b));
}

public class NurbSpline : Curve
{
    readonly int p;
    readonly double[] k;
    readonly XYZ[] c;
    NurbSpline(int degree, IList<double> knots, IList<XYZ> points) { p = degree; k = knots.ToArray(); c = points.ToArray(); }

    public static Curve CreateCurve(int degree, IList<double> knots, IList<XYZ> controlPoints) =>
        degree < 1 || controlPoints.Count <= degree || knots.Count != controlPoints.Count + degree + 1
            || knots.Zip(knots.Skip(1)).Any(z => z.Second < z.First) || knots[degree] >= knots[controlPoints.Count]
            ? throw Arg("The knots or control points do not form a curve.")
            : new NurbSpline(degree, knots, controlPoints);

    internal override IList<XYZ> Pts => c;
    internal override (double Lo, double Hi) Range => (k[p], k[c.Length]);

    // de Boor's algorithm.
    internal override XYZ At(double t)
    {
        var u = k[p] + t * (k[c.Length] - k[p]);
        var s = p;
        while (s < c.Length - 1 && u >= k[s + 1]) s++;
        var d = c[(s - p)..(s + 1)];
        for (var r = 1; r <= p; r++)
            for (var j = p; j >= r; j--)
            {
                var den = k[j + 1 + s - r] - k[j + s - p];
                var a = den == 0 ? 0 : (u - k[j + s - p]) / den;
                d[j] = d[j - 1].Mix(1 - a, d[j], a);
            }
        return d[p];
    }
}

// Cubic Hermite through the points, tangents from the neighbours, one parameter unit per span.
public class HermiteSpline : Curve
{
    readonly XYZ[] q;
    readonly bool closed;
    HermiteSpline(IList<XYZ> points, bool periodic) { q = points.ToArray(); closed = periodic; }

    public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic) =>
        controlPoints.Count < (periodic ? 3 : 2) || controlPoints.Zip(controlPoints.Skip(1)).Any(z => z.First.DistanceTo(z.Second) < Tol)
            ? throw Arg("The control points are too few or too close.")
            : new(controlPoints, periodic);

    int Spans => closed ? q.Length : q.Length - 1;
    internal override IList<XYZ> Pts => q;
    internal override (double Lo, double Hi) Range => (0, Spans);

    internal override XYZ At(double t)
    {
        var u = Math.Clamp(t, 0, 1) * Spans;
        var i = Math.Min((int)u, Spans - 1);
        var f = u - i;
        XYZ P(int j) => closed ? q[(j % q.Length + q.Length) % q.Length] : q[Math.Clamp(j, 0, q.Length - 1)];
        XYZ T(int j) => P(j + 1).Mix(0.5, P(j - 1), -0.5);
        double f2 = f * f, f3 = f2 * f;
        return P(i).Mix(2 * f3 - 3 * f2 + 1, P(i + 1), 3 * f2 - 2 * f3).Mix(1, T(i), f3 - 2 * f2 + f).Mix(1, T(i + 1), f3 - f2);
    }
}

public class CurveLoop
{
    internal readonly List<Curve> Curves = new();

    public void Append(Curve curve)
    {
        if (Curves.Count > 0 && Curves[^1].At(1).DistanceTo(curve.At(0)) > Curve.Tol) throw Arg("The curve does not continue the loop.");
        Curves.Add(curve);
    }

    public int NumberOfCurves() => Curves.Count;
    internal bool Closed => Curves.Count > 0 && Curves[^1].At(1).DistanceTo(Curves[0].At(0)) <= Curve.Tol;
}

public class Plane
{
    readonly XYZ normal, origin;
    Plane(XYZ n, XYZ o) { normal = n; origin = o; }

    public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
    {
        var length = normal.DistanceTo(XYZ.Zero);
        return length < 1e-9 ? throw Arg("The normal is zero.") : new(normal.Mix(1 / length, origin, 0), origin);
    }

    internal bool Holds(Curve curve) => curve.Pts.All(p => Math.Abs(p.Mix(1, origin, -1).Dot(normal)) <= Curve.Tol);
}

public abstract class GeometryObject
{
    internal GeometryObject() { }
}

public class Face : GeometryObject
{
    readonly Func<List<XYZ[]>> triangles;
    internal Face(Func<List<XYZ[]>> source) => triangles = source;
    public Mesh Triangulate() => new(triangles());
}

public class Mesh
{
    readonly List<XYZ[]> t;
    internal Mesh(List<XYZ[]> triangles) => t = triangles;
    public int NumTriangles => t.Count;
    public MeshTriangle get_Triangle(int idx) => new(t[idx]);
}

public class MeshTriangle
{
    readonly XYZ[] v;
    internal MeshTriangle(XYZ[] vertices) => v = vertices;
    public XYZ get_Vertex(int idx) => v[idx];
}

public class SolidOptions(ElementId materialId, ElementId graphicsStyleId)
{
    internal readonly ElementId MaterialId = materialId, GraphicsStyleId = graphicsStyleId;
}

/// <summary>
/// This Solid only records its loops, direction and distance, and builds no faces, edges or volume,
/// unlike a Revit Solid from an extrusion, which has them.
/// </summary>
public class Solid : GeometryObject
{
    internal readonly List<CurveLoop> Loops;
    internal readonly XYZ Direction;
    internal readonly double Distance;
    internal Solid(List<CurveLoop> loops, XYZ direction, double distance) { Loops = loops; Direction = direction; Distance = distance; }
}

public static class GeometryCreationUtilities
{
    /// <summary>
    /// The solid options are stored nowhere here, unlike Revit, which applies their material and
    /// graphics style. The only checks are that every loop is closed, that the distance is positive
    /// and the direction non-zero, and that the curves' start points enclose some plan area. Revit
    /// also rejects profiles that are not planar or that intersect themselves.
    /// </summary>
    public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options) =>
        profileLoops.Count == 0 || profileLoops.Any(l => !l.Closed) || extrusionDist <= 0 || extrusionDir.DistanceTo(XYZ.Zero) < 1e-9
            || Poly.Area(profileLoops.Select(l => l.Curves.Select(c => c.At(0)).ToList()).ToList()) < Curve.Tol * Curve.Tol
            ? throw Arg("The profile loops or the extrusion do not form a solid.")
            : new(profileLoops.ToList(), extrusionDir, extrusionDist);
}

// Plan polygons; with several loops, one inside an odd number of others is a hole.
internal static class Poly
{
    public static double Area(List<List<XYZ>> loops) =>
        loops.Sum(p => (loops.Count(o => o != p && Inside(o, p[0])) % 2 == 0 ? 1 : -1) * Math.Abs(
            p.Select((a, i) => a.X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * a.Y).Sum() / 2));

    public static bool Inside(List<List<XYZ>> loops, XYZ q) => loops.Count(l => Inside(l, q)) % 2 == 1;

    static bool Inside(List<XYZ> p, XYZ q)
    {
        var inside = false;
        for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
            if ((p[i].Y > q.Y) != (p[j].Y > q.Y) && q.X < (p[j].X - p[i].X) * (q.Y - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X)
                inside = !inside;
        return inside;
    }
}

// Delaunay triangulation in plan (Bowyer-Watson: walk to the triangle holding the new point, then
// replace the triangles whose circumcircle holds it). Points go in in rounds of doubling size drawn
// at random (fixed seed), each round along a Hilbert curve, so the replaced regions and the walks
// stay short. Points repeated in plan count once.
internal static class Tin
{
    public static List<XYZ[]> Triangulate(IList<XYZ> input)
    {
        var p = input.DistinctBy(q => (Math.Round(q.X, 6), Math.Round(q.Y, 6))).ToList();
        var n = p.Count;
        if (n < 3) return [];
        double x0 = p.Min(q => q.X), x1 = p.Max(q => q.X), y0 = p.Min(q => q.Y), y1 = p.Max(q => q.Y);
        double w = Math.Max(1e-9, Math.Max(x1 - x0, y1 - y0)), cx = (x0 + x1) / 2, cy = (y0 + y1) / 2, m = 100 * Math.Max(1, w);
        var random = new Random(1);
        p = p.OrderBy(_ => System.Numerics.BitOperations.Log2((uint)random.Next(n) + 1))
            .ThenBy(q => Hilbert((int)((q.X - x0) / w * 65535), (int)((q.Y - y0) / w * 65535))).ToList();
        p.AddRange([new(cx - 2 * m, cy - m, 0), new(cx + 2 * m, cy - m, 0), new(cx, cy + 2 * m, 0)]);
        var tri = new List<int[]?>();
        var edge = new Dictionary<(int, int), int>(); // directed edge of a counter-clockwise triangle
        void Add(int a, int b, int c) { var t = tri.Count; tri.Add([a, b, c]); edge[(a, b)] = t; edge[(b, c)] = t; edge[(c, a)] = t; }
        double Orient(int a, int b, XYZ q) => (p[b].X - p[a].X) * (q.Y - p[a].Y) - (p[b].Y - p[a].Y) * (q.X - p[a].X);
        int Exit(int[] t, XYZ q)
        {
            for (var e = 0; e < 3; e++) if (Orient(t[e], t[(e + 1) % 3], q) < 0) return e;
            return -1;
        }
        bool InCircle(int[] t, XYZ q)
        {
            double ax = p[t[0]].X - q.X, ay = p[t[0]].Y - q.Y, bx = p[t[1]].X - q.X, by = p[t[1]].Y - q.Y, dx = p[t[2]].X - q.X, dy = p[t[2]].Y - q.Y;
            return (ax * ax + ay * ay) * (bx * dy - dx * by) - (bx * bx + by * by) * (ax * dy - dx * ay) + (dx * dx + dy * dy) * (ax * by - bx * ay) > 0;
        }
        Add(n, n + 1, n + 2);
        for (var i = 0; i < n; i++)
        {
            var q = p[i];
            var t = tri.Count - 1;
            for (int steps = 0, e; (e = Exit(tri[t]!, q)) >= 0; steps++)
            {
                var v = tri[t]!;
                if (steps > tri.Count || !edge.TryGetValue((v[(e + 1) % 3], v[e]), out t))
                {
                    t = tri.FindIndex(u => u != null && Exit(u, q) < 0);
                    break;
                }
            }
            if (t < 0) continue;
            var bad = new HashSet<int> { t };
            var todo = new Stack<int>(bad);
            var rim = new List<(int, int)>();
            while (todo.Count > 0)
            {
                var v = tri[todo.Pop()]!;
                for (var e = 0; e < 3; e++)
                {
                    int a = v[e], b = v[(e + 1) % 3];
                    if (edge.TryGetValue((b, a), out var o) && (bad.Contains(o) || InCircle(tri[o]!, q)))
                    {
                        if (bad.Add(o)) todo.Push(o);
                    }
                    else rim.Add((a, b));
                }
            }
            foreach (var b in bad)
            {
                var v = tri[b]!;
                for (var e = 0; e < 3; e++) edge.Remove((v[e], v[(e + 1) % 3]));
                tri[b] = null;
            }
            foreach (var (a, b) in rim) Add(a, b, i);
        }
        return tri.Where(t => t != null && t.All(k => k < n)).Select(t => t!.Select(k => p[k]).ToArray()).ToList();
    }

    // Position along a Hilbert curve over a 65536 x 65536 grid.
    static long Hilbert(int x, int y)
    {
        long d = 0;
        for (var s = 1 << 15; s > 0; s >>= 1)
        {
            int rx = (x & s) > 0 ? 1 : 0, ry = (y & s) > 0 ? 1 : 0;
            d += (long)s * s * ((3 * rx) ^ ry);
            if (ry == 0)
            {
                if (rx == 1) { x = s - 1 - x; y = s - 1 - y; }
                (x, y) = (y, x);
            }
        }
        return d;
    }
}
