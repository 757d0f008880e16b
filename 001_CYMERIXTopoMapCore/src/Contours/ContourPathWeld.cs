/*
 * Joins the unordered contour segments of a single level into polylines by matching the shared
 * edge IDs at their ends. Stitch first records the one or two segments that touch each vertex ID.
 * It then walks chains out from every free endpoint, and only afterwards walks what is left, which
 * can only be loops. Walk marks segments as used in a shared array so that no segment lands in two
 * paths, and AddPoint drops consecutive points that lie closer together than Epsilon.
 */
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Polilínea encadenada a partir de segmentos: sus puntos y si forma un anillo.</summary>
    internal sealed class ContourPath
    {
        public ContourPath(List<Point2D> points, bool closed)
        {
            Points = points;
            Closed = closed;
        }

        public List<Point2D> Points { get; }
        public bool Closed { get; }
    }

    /// <summary>Encadena los segmentos de isolínea de un nivel en polilíneas por identidad de
    /// extremos (ID de arista compartido entre segmentos vecinos).</summary>
    internal static class ContourPathWeld
    {
        private const double Epsilon = 1e-9;

        /// <summary>Encadena los segmentos: primero las cadenas abiertas desde un extremo libre, después
        /// los anillos. Se descartan las polilíneas degeneradas.</summary>
        public static List<ContourPath> Stitch(IReadOnlyList<ContourSegment> segments)
        {
            var paths = new List<ContourPath>();
            int count = segments.Count;
            if (count == 0)
                return paths;

            // firstOwner holds the first segment seen at a vertex and secondOwner holds a later
            // one, so a vertex missing from secondOwner is the free end of an open chain.
            var firstOwner = new Dictionary<long, int>(count * 2);
            var secondOwner = new Dictionary<long, int>(count);
            for (int i = 0; i < count; i++)
            {
                Register(firstOwner, secondOwner, segments[i].V1, i);
                Register(firstOwner, secondOwner, segments[i].V2, i);
            }

            var used = new bool[count];
            for (int i = 0; i < count; i++)
            {
                if (used[i])
                    continue;
                ContourSegment segment = segments[i];
                // Starting from a free end means an open chain is walked whole in one pass instead
                // of being split in the middle.
                if (!secondOwner.ContainsKey(segment.V1))
                    paths.Add(Walk(segments, firstOwner, secondOwner, used, i, segment.V1));
                else if (!secondOwner.ContainsKey(segment.V2))
                    paths.Add(Walk(segments, firstOwner, secondOwner, used, i, segment.V2));
            }

            // Every segment still unused here has both of its ends shared, so these walks start on
            // rings.
            for (int i = 0; i < count; i++)
            {
                if (!used[i])
                    paths.Add(Walk(segments, firstOwner, secondOwner, used, i, segments[i].V1));
            }

            // Open paths need at least 2 distinct points and rings need at least 3, otherwise they
            // have no length or area.
            paths.RemoveAll(path => path.Points.Count < (path.Closed ? 3 : 2));
            return paths;
        }

        private static void Register(Dictionary<long, int> firstOwner, Dictionary<long, int> secondOwner, long vertex, int segmentIndex)
        {
            if (!firstOwner.ContainsKey(vertex))
            {
                firstOwner.Add(vertex, segmentIndex);
                return;
            }
            secondOwner[vertex] = segmentIndex;
        }

        /// <summary>El otro segmento que comparte <paramref name="vertex"/>; -1 si no hay.</summary>
        private static int OtherOwner(Dictionary<long, int> firstOwner, Dictionary<long, int> secondOwner, long vertex, int segmentIndex)
        {
            // The current segment is excluded, so a vertex with a single owner returns -1.
            if (firstOwner.TryGetValue(vertex, out int first) && first != segmentIndex)
                return first;
            if (secondOwner.TryGetValue(vertex, out int second) && second != segmentIndex)
                return second;
            return -1;
        }

        private static ContourPath Walk(IReadOnlyList<ContourSegment> segments, Dictionary<long, int> firstOwner,
            Dictionary<long, int> secondOwner, bool[] used, int start, long startVertex)
        {
            var points = new List<Point2D>();
            bool closed = false;
            int current = start;
            long entry = startVertex;
            AddPoint(points, PointAt(segments[current], entry));
            while (true)
            {
                used[current] = true;
                ContourSegment segment = segments[current];
                // The segment is entered through one vertex and left through the other, whichever
                // way it was stored.
                long exit = segment.V1 == entry ? segment.V2 : segment.V1;
                int next = OtherOwner(firstOwner, secondOwner, exit, current);
                // Reaching the start segment closes the ring. The exit point is not added because
                // it is the starting point, e.g. for s0(a,b), s1(b,c), s2(c,a) walked from a the
                // points are a, b, c.
                if (next == start)
                {
                    closed = true;
                    break;
                }
                AddPoint(points, PointAt(segment, exit));
                // The walk stops at a free end, or at a segment that another walk already took.
                if (next < 0 || used[next])
                    break;
                current = next;
                entry = exit;
            }

            if (closed && points.Count > 1)
            {
                // After AddPoint filtering the last point can still coincide with the first, so it
                // is dropped to avoid repeating the closing vertex.
                if (points[0].DistanceTo(points[points.Count - 1]) < Epsilon)
                    points.RemoveAt(points.Count - 1);
            }
            return new ContourPath(points, closed);
        }

        private static Point2D PointAt(ContourSegment segment, long vertex)
        {
            // Returns P1 when the vertex is V1 and P2 otherwise.
            return segment.V1 != vertex ? segment.P2 : segment.P1;
        }

        private static void AddPoint(List<Point2D> points, Point2D point)
        {
            // Skipping near-duplicate points keeps zero-length steps out of the path.
            if (points.Count == 0 || points[points.Count - 1].DistanceTo(point) >= Epsilon)
                points.Add(point);
        }
    }
}
