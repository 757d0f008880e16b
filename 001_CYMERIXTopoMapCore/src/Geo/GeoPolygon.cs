using System;
using System.Collections.Generic;
using System.Linq;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// A simple lat/lon polygon ring imported from KML or KMZ.
    ///
    /// The ring is stored without a duplicated closing vertex. Use <see cref="ToUtm(UtmZone)"/>
    /// to convert it into the projected coordinates used by every other algorithm in Core.
    /// </summary>
    public sealed class GeoPolygon
    {
        private readonly IReadOnlyList<GeoPoint> _vertices;
        private readonly GeoBounds _bounds;

        /// <summary>Creates a polygon from its outer ring.</summary>
        public GeoPolygon(IEnumerable<GeoPoint> vertices)
        {
            // Null is rejected here; an empty or all-duplicate sequence instead fails the
            // three-vertex check below.
            if (vertices == null) throw new ArgumentNullException(nameof(vertices));

            var ring = new List<GeoPoint>();
            foreach (var point in vertices)
            {
                // Consecutive repeats within 1e-10 degrees collapse to one vertex, so a ring like
                // A,A,B,C keeps A,B,C.
                if (ring.Count == 0 || !Equivalent(ring[ring.Count - 1], point)) ring.Add(point);
            }

            // A closing vertex equal to the first is dropped once, because every edge loop in Core
            // closes the ring implicitly with index (i + 1) % Count.
            if (ring.Count > 1 && Equivalent(ring[0], ring[ring.Count - 1]))
                ring.RemoveAt(ring.Count - 1);

            // The count is taken after deduplication, so A,B,A fails here even though three points
            // were passed.
            if (ring.Count < 3)
                throw new ArgumentException("A polygon needs at least three distinct vertices.", nameof(vertices));

            _vertices = ring;
            // Bounds are computed once from the cleaned ring; the ring is never modified after
            // construction, so they cannot go stale.
            _bounds = new GeoBounds(
                ring.Min(p => p.Latitude),
                ring.Min(p => p.Longitude),
                ring.Max(p => p.Latitude),
                ring.Max(p => p.Longitude));
        }

        /// <summary>Outer ring, without a duplicated closing vertex.</summary>
        public IReadOnlyList<GeoPoint> Vertices => _vertices;

        /// <summary>Geographic bounds of the ring.</summary>
        public GeoBounds Bounds => _bounds;

        /// <summary>Projects the ring into the supplied UTM zone.</summary>
        public List<Point2D> ToUtm(UtmZone zone)
        {
            return Vertices.Select(v =>
            {
                var utm = CoordinateTransformer.ToUtm(v, zone);
                return new Point2D(utm.Easting, utm.Northing);
            }).ToList();
        }

        /// <summary>Reports every spatial contract this polygon must satisfy before use.</summary>
        public IReadOnlyList<string> GetValidationErrors()
        {
            var errors = new List<string>(Bounds.GetValidationErrors());
            // The check projects into the bounds' default zone, not a caller-chosen zone, so the
            // area and crossing results are tied to that zone.
            var ring = ToUtm(Bounds.DefaultUtmZone);
            // Anything under 1 square metre in either winding counts as empty, which catches
            // collinear or near-collinear rings that pass the vertex count.
            if (Math.Abs(PolygonMath.SignedArea(ring)) < 1.0)
                errors.Add("The polygon has no usable area.");
            else if (PolygonMath.SelfIntersects(ring))
                errors.Add("The polygon crosses itself and cannot be rendered reliably.");
            return errors;
        }

        /// <summary>
        /// This tolerance is tighter than the 1e-9 used by KmlReader, so a KML-cleaned ring is
        /// never shortened further here.
        /// </summary>
        private static bool Equivalent(GeoPoint a, GeoPoint b)
            => Math.Abs(a.Latitude - b.Latitude) < 1e-10 && Math.Abs(a.Longitude - b.Longitude) < 1e-10;
    }

    /// <summary>Polygon measurements and point tests used by every engine.</summary>
    public static class PolygonMath
    {
        /// <summary>
        /// Shoelace signed area in UTM metres squared. Positive for a
        /// counterclockwise ring in a north-up easting/northing frame.
        /// </summary>
        public static double SignedArea(IReadOnlyList<Point2D> ring)
        {
            // Fewer than three vertices bound no area, so zero is returned instead of running the
            // loop.
            if (ring.Count < 3) return 0;
            var origin = ring[0];
            double twiceArea = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                var current = ring[i];
                var next = ring[(i + 1) % ring.Count];
                // Subtracting a shared origin keeps every cross product small and
                // makes the result independent of which vertex the loop starts at.
                twiceArea += (current.X - origin.X) * (next.Y - origin.Y) -
                             (next.X - origin.X) * (current.Y - origin.Y);
            }
            // The loop sums twice the area; halving gives square metres. For the square
            // (0,0),(10,0),(10,10),(0,10) the sum is 200 and the result is 100.
            return twiceArea / 2.0;
        }

        /// <summary>Total ring length in metres.</summary>
        public static double Perimeter(IReadOnlyList<Point2D> ring)
        {
            double meters = 0;
            for (int i = 0; i < ring.Count; i++)
                meters += ring[i].DistanceTo(ring[(i + 1) % ring.Count]);
            return meters;
        }

        /// <summary>
        /// Even-odd rule point-in-polygon test. Boundary points may be reported either way.
        /// </summary>
        public static bool Contains(IReadOnlyList<Point2D> ring, double x, double y)
        {
            bool inside = false;
            // j trails i by one, starting at the last vertex, so the closing edge is tested
            // without a duplicated vertex.
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                var a = ring[i];
                var b = ring[j];
                // The strict comparisons skip horizontal edges, so the division never has a zero
                // denominator.
                if (a.Y > y != b.Y > y && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Shortest distance in metres from a point to the polygon boundary.</summary>
        public static double DistanceToBoundary(IReadOnlyList<Point2D> ring, double x, double y)
        {
            var point = new Point2D(x, y);
            double best = double.MaxValue;
            for (int i = 0; i < ring.Count; i++)
            {
                var a = ring[i];
                var b = ring[(i + 1) % ring.Count];
                var dx = b.X - a.X;
                var dy = b.Y - a.Y;
                var lengthSquared = dx * dx + dy * dy;
                // t is the clamped projection onto the edge, so the nearest point stays on the
                // segment; a zero-length edge falls back to its start vertex.
                double t = lengthSquared > 0 ? Math.Max(0, Math.Min(1,
                    ((x - a.X) * dx + (y - a.Y) * dy) / lengthSquared)) : 0;
                var distance = point.DistanceTo(new Point2D(a.X + t * dx, a.Y + t * dy));
                if (distance < best) best = distance;
            }
            return best;
        }

        /// <summary>True when any two non-adjacent edges cross. O(n²), fine for hand-drawn KML.</summary>
        public static bool SelfIntersects(IReadOnlyList<Point2D> ring)
        {
            int n = ring.Count;
            for (int i = 0; i < n; i++)
            {
                var a1 = ring[i];
                var a2 = ring[(i + 1) % n];
                // Starting j above i tests each edge pair once.
                for (int j = i + 1; j < n; j++)
                {
                    // Edges that share a vertex are skipped, including the wrap-around pair of the
                    // last and first edges, since a shared endpoint is not a crossing.
                    if (j == i || (j + 1) % n == i || (i + 1) % n == j) continue;
                    var b1 = ring[j];
                    var b2 = ring[(j + 1) % n];
                    if (Intersects(a1, a2, b1, b2)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts intermediate vertices along the perimeter so that no segment is longer
        /// than <paramref name="spacing"/> metres. Used to sample boundary masking points.
        /// </summary>
        public static List<Point2D> Densify(IReadOnlyList<Point2D> ring, double spacing)
        {
            var output = new List<Point2D>();
            for (int i = 0; i < ring.Count; i++)
            {
                var a = ring[i];
                var b = ring[(i + 1) % ring.Count];
                output.Add(a);
                // For a 25 m edge at 10 m spacing, steps is 3, which adds two points and gives
                // 8.33 m pieces, none longer than the spacing.
                int steps = (int)Math.Ceiling(a.DistanceTo(b) / spacing);
                for (int step = 1; step < steps; step++)
                {
                    // The end vertex is not added here; it is added as the start of the next edge.
                    double t = (double)step / steps;
                    output.Add(new Point2D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y)));
                }
            }
            return output;
        }

        internal static bool Intersects(Point2D a1, Point2D a2, Point2D b1, Point2D b2)
        {
            double d1 = Cross(b1, b2, a1);
            double d2 = Cross(b1, b2, a2);
            double d3 = Cross(a1, a2, b1);
            double d4 = Cross(a1, a2, b2);
            // Only strict sign changes count, so touching or collinear contacts are not reported
            // as crossings.
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        private static double Cross(Point2D o, Point2D p, Point2D q) => (p.X - o.X) * (q.Y - o.Y) - (p.Y - o.Y) * (q.X - o.X);
    }
}
