using CYMERIX.TopoMap.Core.Context;
using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Simplificación Douglas-Peucker sobre polilíneas planas, iterativa (pila) para no
    /// desbordar el stack en líneas muy largas (docs/05 §3.3). Los extremos de una cadena abierta y,
    /// en un anillo, el primer vértice y el más alejado de él se conservan siempre.</summary>
    public static class ContourSimplifier
    {
        public static List<Point2D> DouglasPeucker(
            IReadOnlyList<Point2D> points, bool closed, double tolerance)
        {
            if (points == null)
                throw new ArgumentNullException(Rs.PointsParameter);
            // A missing or non-positive tolerance, or fewer than three points, returns an
            // unchanged copy, never the caller's own list.
            if (!(tolerance > 0) || points.Count < 3)
                return new List<Point2D>(points);

            if (!closed)
            {
                // Cadena abierta: los extremos se conservan siempre.
                return DouglasPeuckerRange(points, 0, points.Count - 1, tolerance);
            }

            // Anillo: P-D sobre dos cadenas abiertas entre el primer vértice y el más alejado de él,
            // que también se conserva.
            if (points.Count < 4)
                return new List<Point2D>(points);

            // The vertex farthest from the first one splits the ring into two open chains. This
            // way both split points survive and the ring cannot collapse into a segment.
            int anchor = 0;
            double maxDist = -1;
            for (int i = 1; i < points.Count; i++)
            {
                double d = points[0].DistanceTo(points[i]);
                if (d > maxDist) { maxDist = d; anchor = i; }
            }

            // The first vertex is repeated at the end so that the second chain, [anchor, Count],
            // ends where the ring begins.
            var chain = new List<Point2D>(points) { points[0] }; // cerrar para que cada trozo sea abierto
            List<Point2D> first = DouglasPeuckerRange(chain, 0, anchor, tolerance);
            List<Point2D> second = DouglasPeuckerRange(chain, anchor, chain.Count - 1, tolerance);

            var result = new List<Point2D>(first);
            // Skips the anchor, which already closes the first chain, and the repeated start
            // vertex.
            for (int i = 1; i < second.Count - 1; i++)
                result.Add(second[i]); // el último punto del segundo tramo repite el primer vértice

            // If too few vertices remain for a ring, the original points are returned instead of a
            // degenerate result.
            return result.Count < 3 ? new List<Point2D>(points) : result;
        }

        /// <summary>P-D sobre la cadena abierta <c>[i, j]</c>, ambos extremos conservados.</summary>
        private static List<Point2D> DouglasPeuckerRange(
            IReadOnlyList<Point2D> points, int i, int j, double tolerance)
        {
            // keep is indexed relative to i, so index k stands for the point i + k.
            var keep = new bool[j - i + 1];
            keep[0] = true;                      // extremos conservados
            keep[keep.Length - 1] = true;

            var stack = new Stack<KeyValuePair<int, int>>();
            stack.Push(new KeyValuePair<int, int>(i, j));

            while (stack.Count > 0)
            {
                KeyValuePair<int, int> range = stack.Pop();
                int start = range.Key, end = range.Value;
                // Ranges with no intermediate vertex are not split any further.
                if (end - start < 2)
                    continue;                    // sin vértices intermedios que evaluar

                int imax = -1;
                double maxDist = 0;
                for (int k = start + 1; k < end; k++)
                {
                    double dist = PerpendicularDistance(points[k], points[start], points[end]);
                    if (dist > maxDist) { maxDist = dist; imax = k; }
                }

                // Points exactly at the tolerance are dropped; only a strictly greater distance
                // keeps a vertex.
                if (imax >= 0 && maxDist > tolerance)
                {
                    keep[imax - i] = true;
                    stack.Push(new KeyValuePair<int, int>(start, imax));
                    stack.Push(new KeyValuePair<int, int>(imax, end));
                }
            }

            var result = new List<Point2D>();
            for (int k = 0; k < keep.Length; k++)
            {
                if (keep[k]) result.Add(points[i + k]);
            }
            return result;
        }

        /// <summary>Distancia plana del punto al SEGMENTO <c>a-b</c> (acotada a los extremos).</summary>
        internal static double PerpendicularDistance(Point2D p, Point2D a, Point2D b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            // When a and b coincide, the segment is a point, and this avoids dividing by zero.
            if (len2 <= 0)
                return p.DistanceTo(a);

            double t = ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2;
            // Clamping t to [0, 1] measures the distance to the segment, not to the infinite line.
            t = Math.Max(0.0, Math.Min(1.0, t));
            return p.DistanceTo(new Point2D(a.X + t * dx, a.Y + t * dy));
        }
    }
}
