/*
 * Cuts contour lines to a polygon and returns only the parts that lie inside it. Clip checks its
 * inputs and passes each contour to ClipOne, which splits every segment where it crosses a polygon
 * edge (found by SegmentCrossings) and tests the midpoint of each sub-segment with
 * PolygonMath.Contains. ClipOne then chains consecutive inside sub-segments into pieces. A contour
 * with every vertex inside and no crossings is added unchanged. Otherwise each piece becomes a new
 * open ContourLine that keeps the source elevation and master flag. All results go into one list,
 * in input order.
 */
using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    public static class ContourClipper
    {
        public static List<ContourLine> Clip(IEnumerable<ContourLine> contours, IReadOnlyList<Point2D> polygon)
        {
            if (contours == null)
            {
                throw new ArgumentNullException(Strings.Get("err.contours"));
            }
            // A polygon needs at least three vertices; fewer vertices, or a null polygon, throw
            // here.
            if (polygon == null || polygon.Count < 3)
            {
                throw new ArgumentException(Strings.Get("err.polypoly"), Strings.Get("err.polypolyparam"));
            }

            var clipped = new List<ContourLine>();
            foreach (var contour in contours)
            {
                ClipOne(contour, polygon, clipped);
            }

            return clipped;
        }

        private static void ClipOne(ContourLine contour, IReadOnlyList<Point2D> polygon, List<ContourLine> output)
        {
            IReadOnlyList<Point2D> pts = contour.Points;
            // An open line with n points has n-1 segments. A closed line has one more, from the
            // last point back to the first, which the modulo index below supplies.
            int segCount = contour.IsClosed ? pts.Count : pts.Count - 1;

            // Inside vertices alone don't prove containment: in a concave polygon a segment
            // between two inside vertices can leave and re-enter. The crossing flag below covers
            // that case.
            bool allInside = true;
            foreach (var p in pts)
            {
                if (!PolygonMath.Contains(polygon, p.X, p.Y))
                {
                    allInside = false;
                    break;
                }
            }

            var pieces = new List<List<Point2D>>();
            List<Point2D> current = null;
            bool hadCut = false;
            for (int i = 0; i < segCount; i++)
            {
                Point2D a = pts[i];
                Point2D b = pts[(i + 1) % pts.Count];

                List<double> fractions = SegmentCrossings(a, b, polygon);
                if (fractions.Count > 0) hadCut = true;
                // Framing the crossings with 0 and 1 makes each consecutive pair bound a
                // sub-segment that lies wholly on one side of the boundary. For example, one
                // crossing at 0.3 gives [0, 0.3, 1] and two sub-segments.
                fractions.Insert(0, 0);
                fractions.Add(1);

                for (int k = 0; k < fractions.Count - 1; k++)
                {
                    double t0 = fractions[k];
                    double t1 = fractions[k + 1];
                    // Near-equal fractions, such as a crossing reported by both edges that meet at
                    // a polygon vertex, would give a zero-length sub-segment, so it is skipped.
                    if (t1 - t0 < 1e-12) continue;
                    Point2D p0 = Lerp(a, b, t0);
                    Point2D p1 = Lerp(a, b, t1);
                    // Both endpoints sit on the boundary, where Contains can go either way, so the
                    // midpoint decides which side the sub-segment is on.
                    Point2D mid = Lerp(a, b, (t0 + t1) / 2);
                    if (PolygonMath.Contains(polygon, mid.X, mid.Y))
                    {
                        // A new piece starts with p0. Later inside sub-segments add only their end
                        // point, because their start equals the previous end. The piece also
                        // carries on across vertices into the next segment.
                        if (current == null)
                        {
                            current = new List<Point2D> { p0 };
                            pieces.Add(current);
                        }
                        current.Add(p1);
                    }
                    else
                    {
                        // An outside sub-segment ends the current piece, so the next inside one
                        // opens a new piece.
                        current = null;
                    }
                }
            }

            // The untouched contour is kept as is, and the pieces built above are discarded.
            if (allInside && !hadCut)
            {
                output.Add(contour);
                return;
            }

            // On a closed line, join the last piece to the first where they meet at the start point.
            if (contour.IsClosed && pieces.Count > 1)
            {
                // Tracing always starts at vertex 0, so a ring that is inside there is split at
                // its start. When the last piece ends where the first begins, the first piece is
                // appended without its first point, so the shared point is not duplicated.
                List<Point2D> first = pieces[0];
                List<Point2D> last = pieces[pieces.Count - 1];
                if (last[last.Count - 1].DistanceTo(first[0]) < 1e-9)
                {
                    last.AddRange(first.GetRange(1, first.Count - 1));
                    pieces.RemoveAt(0);
                }
            }

            foreach (var piece in pieces)
            {
                if (piece.Count >= 2)
                {
                    // Pieces are always created open, even from a closed source, because they end
                    // where the polygon cut them.
                    output.Add(new ContourLine(contour.Elevation, piece, false, contour.IsMaster));
                }
            }
        }

        /// <summary>Parameters in (0,1) where segment AB crosses the polygon edges, ascending.</summary>
        private static List<double> SegmentCrossings(Point2D a, Point2D b, IReadOnlyList<Point2D> poly)
        {
            var fractions = new List<double>();
            double rdx = b.X - a.X;
            double rdy = b.Y - a.Y;
            for (int i = 0; i < poly.Count; i++)
            {
                Point2D p = poly[i];
                Point2D q = poly[(i + 1) % poly.Count];
                double sdx = q.X - p.X;
                double sdy = q.Y - p.Y;
                // This is the cross product of the two directions; near zero means the lines are
                // parallel or an edge has zero length, and no single crossing exists.
                double denom = rdx * sdy - rdy * sdx;
                if (Math.Abs(denom) < 1e-15) continue; // parallel or degenerate
                // These solve a + t·(b−a) = p + s·(q−p). t must be strictly inside (0,1), so
                // touches at AB's own endpoints don't count. s includes 0 and 1, so a crossing
                // exactly at a polygon vertex is still found.
                double t = ((p.X - a.X) * sdy - (p.Y - a.Y) * sdx) / denom;
                double s = ((p.X - a.X) * rdy - (p.Y - a.Y) * rdx) / denom;
                if (t > 1e-12 && t < 1 - 1e-12 && s >= 0 && s <= 1)
                {
                    fractions.Add(t);
                }
            }

            // Sorting puts the cut points in order from a to b, which the sub-segment walk in
            // ClipOne relies on.
            fractions.Sort();
            return fractions;
        }

        private static Point2D Lerp(Point2D a, Point2D b, double t)
        {
            // t = 0 gives a and t = 1 gives b; for example, a=(0,0), b=(4,2), t=0.25 gives
            // (1,0.5).
            return new Point2D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y));
        }
    }
}
