/*
 * Clips a polygon ring to an axis-aligned rectangle and returns zero or more resulting rings.
 * ClipToRectangle orients the ring to positive signed area, then runs four half-plane passes:
 * left, right, bottom and top edges. Each pass cuts rings into pieces lying inside and rejoins
 * them by sorting piece endpoints by position along the cutting line. If any pass cannot pair
 * those endpoints it returns null, which propagates through the remaining passes and hands the
 * oriented ring to Clipper2 instead.
 */
namespace CYMERIX.TopoMap.Core.Geometry {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CYMERIX.TopoMap.Core.Geo;
    using Clipper2Lib;

    /// <summary>
    /// Clips a polygon ring against an axis-aligned rectangle, one half-plane at a time, falling back to
    /// Clipper2's intersection operation when the half-plane clipping cannot pair its pieces.
    /// </summary>
    public static class PolygonClipper {
        public static List<List<Point2D>>? ClipToRectangle(IReadOnlyList<Point2D> ring,
                                                           double minX, double minY,
                                                           double maxX, double maxY) {
            // Orient the ring to a positive signed area before clipping.
            List<Point2D> polygon = PolygonMath.SignedArea(ring) < 0 ? ring.Reverse().ToList() : ring.ToList();
            // The first pass keeps x > minX and orders pieces by y along the line x = minX.
            List<List<Point2D>>? clipped = ClipToHalfPlane(new List<List<Point2D>> { polygon },
                                                            p => p.X - minX, p => p.Y);
            // Remaining passes keep x < maxX, y > minY and y < maxY; a null from any pass is
            // passed through by the list overload and triggers the Clipper2 fallback.
            return ClipToHalfPlane(ClipToHalfPlane(ClipToHalfPlane(clipped,
                    p => maxX - p.X, p => p.Y), p => p.Y - minY, p => p.X), p => maxY - p.Y, p => p.X) ??
                IntersectWithClipper(polygon, minX, minY, maxX, maxY);
        }

        /// <summary>Intersects the ring with the rectangle through Clipper2, working relative to the ring's first vertex.</summary>
        internal static List<List<Point2D>>? IntersectWithClipper(IReadOnlyList<Point2D> ring,
                                                                  double minX, double minY,
                                                                  double maxX, double maxY) {
            // Needs at least one vertex; coordinates are shifted so this vertex sits at the origin
            // and are shifted back when results are read.
            Point2D origin = ring[0];
            PathsD paths = new PathsD();
            paths.Add(new PathD(ring.Select(p => new PointD(p.X - origin.X, p.Y - origin.Y))));
            PathsD clip = new PathsD();
            PathD rectangle = new PathD();
            rectangle.Add(new PointD(minX - origin.X, minY - origin.Y));
            rectangle.Add(new PointD(maxX - origin.X, minY - origin.Y));
            rectangle.Add(new PointD(maxX - origin.X, maxY - origin.Y));
            rectangle.Add(new PointD(minX - origin.X, maxY - origin.Y));
            clip.Add(rectangle);

            // Clipper2 rounds to 4 decimal places here and uses the non-zero fill rule.
            PathsD clipped = Clipper.Intersect(paths, clip, FillRule.NonZero, 4);
            List<List<Point2D>> rings = new List<List<Point2D>>();
            foreach (PathD path in clipped) {
                // Shifted back, then any coordinate within 0.001 of a rectangle edge is snapped
                // onto it.
                List<Point2D> result = path.Select(p => new Point2D(Clamp(p.x + origin.X, minX, maxX), Clamp(p.y + origin.Y, minY, maxY))).ToList();
                // Outputs with fewer than three vertices are dropped, and kept ones are reversed
                // if needed to positive signed area.
                if (result.Count >= 3) {
                    if (PolygonMath.SignedArea(result) < 0) { result.Reverse(); }
                    rings.Add(result);
                }
            }
            return rings;
        }

        /// <summary>Clips each ring in turn against one half-plane.</summary>
        private static List<List<Point2D>>? ClipToHalfPlane(List<List<Point2D>>? rings, Func<Point2D, double> amount, Func<Point2D, double> position) {
            if (rings == null) { return null; }
            List<List<Point2D>> result = new List<List<Point2D>>();
            foreach (List<Point2D> ring in rings) {
                List<List<Point2D>>? clipped = ClipToHalfPlane(ring, amount, position);
                if (clipped == null) { return null; }
                result.AddRange(clipped);
            }
            return result;
        }

        /// <summary>
        /// Keeps the part of a ring where the amount is positive, joining the pieces along the boundary
        /// in the order given by the position along it.
        /// </summary>
        private static List<List<Point2D>>? ClipToHalfPlane(List<Point2D> ring, Func<Point2D, double> amount, Func<Point2D, double> position) {
            int count = ring.Count;
            double[] value = new double[count];
            bool positive = false, negative = false;
            for (int vertex = 0; vertex < count; vertex++) {
                double amountAt = amount(ring[vertex]);
                // Vertices exactly on the line become slightly inside, so every vertex is strictly
                // in or out and a crossing edge always has opposite signs.
                value[vertex] = amountAt == 0 ? 1e-9 : amountAt;
                if (value[vertex] > 0) {
                    positive = true;
                }
                else {
                    negative = true;
                }
            }
            // Fully inside returns the same list instance; fully outside returns no rings.
            if (!negative) { return new List<List<Point2D>> { ring }; }
            if (!positive) { return new List<List<Point2D>>(); }

            int start = 0;
            // Both signs are present, so some edge steps from outside to inside and this search
            // always stops.
            while (!(value[start] < 0 && value[(start + 1) % count] > 0)) { start++; }

            List<List<Point2D>> halves = new List<List<Point2D>>();
            List<Point2D>? half = null;
            // Starting on an entering edge guarantees a piece is open whenever an inside-to-inside
            // or leaving edge is met; outside-to-outside edges add nothing.
            for (int step = 0; step < count; step++) {
                int begin = (start + step) % count;
                int end = (begin + 1) % count;
                Point2D from = ring[begin], to = ring[end];
                if (value[begin] < 0 && value[end] > 0) {
                    half = new List<Point2D> { Crossing(from, to, value[begin], value[end]), to };
                }
                else if (value[begin] > 0 && value[end] > 0) {
                    half.Add(to);
                }
                else if (value[begin] > 0 && value[end] < 0) {
                    half.Add(Crossing(from, to, value[begin], value[end]));
                    halves.Add(half);
                    half = null;
                }
            }

            // Each piece contributes an opening event at its entry point and a closing event at
            // its exit point, keyed by position along the line.
            List<(double Position, int Half, bool Opening)> events = new List<(double, int, bool)>();
            for (int index = 0; index < halves.Count; index++) {
                events.Add((position(halves[index][0]), index, true));
                events.Add((position(halves[index][halves[index].Count - 1]), index, false));
            }
            // After sorting, each consecutive pair must be a close followed by an open or vice
            // versa, linking a piece's exit to the next piece's entry. Example: B closes at 1, A
            // opens at 3, A closes at 5, B opens at 7 gives next[B] = A and next[A] = B, one ring.
            events.Sort((x, y) => x.Position.CompareTo(y.Position));

            int[] nextHalf = new int[halves.Count];
            for (int pairStart = 0; pairStart + 1 < events.Count; pairStart += 2) {
                (double Position, int Half, bool Opening) open = events[pairStart], close = events[pairStart + 1];
                // Two openings or two closings side by side cannot be paired, so the pass gives up
                // and the caller falls back to Clipper2.
                if (open.Opening == close.Opening) { return null; }
                if (open.Opening) { nextHalf[close.Half] = open.Half; }
                else { nextHalf[open.Half] = close.Half; }
            }

            List<List<Point2D>> results = new List<List<Point2D>>();
            bool[] visited = new bool[halves.Count];
            // Follows next links from each unvisited piece until it returns to its start; the
            // guard ends the walk after at most the piece count plus one steps.
            for (int startHalf = 0; startHalf < halves.Count; startHalf++) {
                if (visited[startHalf]) { continue; }
                List<Point2D> result = new List<Point2D>();
                int current = startHalf, guard = 0;
                do {
                    visited[current] = true;
                    result.AddRange(halves[current]);
                    current = nextHalf[current];
                    if (current == startHalf) { break; }
                } while (++guard <= halves.Count);
                // Chains that produce fewer than three points are discarded.
                if (result.Count >= 3) { results.Add(result); }
            }
            return results;
        }

        /// <summary>The point where the segment crosses the threshold.</summary>
        private static Point2D Crossing(Point2D a, Point2D b, double valueA, double valueB) {
            // Linear interpolation to the zero of the amount; for values -1 and 3 the fraction is
            // 0.25. Opposite signs keep the denominator non-zero and the fraction between 0 and 1.
            double fraction = valueA / (valueA - valueB);
            return new Point2D(a.X + fraction * (b.X - a.X), a.Y + fraction * (b.Y - a.Y));
        }

        /// <summary>Snaps a value lying within 0.001 of either boundary onto that boundary; any other value is returned unchanged.</summary>
        internal static double Clamp(double value, double min, double max) {
            // For example, with min 0 and max 10, 9.9995 becomes 10 while 9.99 stays unchanged.
            return Math.Abs(value - min) < 0.001 ? min : Math.Abs(value - max) < 0.001 ? max : value;
        }
    }
}
