/*
 * Builds contour lines from TIN triangles. Corners that fall into the same plan cell of size
 * mergeTolerance are merged into a single vertex, triangles with a NaN height are skipped, and
 * triangles collapsed by the merge are dropped. For every face and every level it spans, the two
 * edge crossings become a segment. Each end carries an undirected edge key that neighbouring
 * triangles share. The segments, grouped by level index, go to ContourGenerator.Assemble, and its
 * result is returned.
 */
using CYMERIX.TopoMap.Core.Context;
using System;
using System.Collections.Generic;
using System.Threading;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Isolíneas sobre una red irregular de triángulos: los vértices se fusionan con una
    /// tolerancia en planta y cada triángulo aporta como mucho un segmento por nivel; los extremos se
    /// identifican por la arista compartida.</summary>
    public static class TinContourer
    {
        public const double DefaultMergeTolerance = 0.0001;

        public static List<ContourLine> Generate(IReadOnlyList<TinTriangle> triangles, ContourOptions options,
            double mergeTolerance = DefaultMergeTolerance, CancellationToken cancellationToken = default)
        {
            if (triangles == null)
                throw new ArgumentNullException(Rs.TrianglesParameter);
            if (options == null)
                throw new ArgumentNullException(Rs.OptionsParameter);
            // The tolerance is a divisor in AddVertex, so zero, negative and NaN values are
            // rejected.
            if (!(mergeTolerance > 0))
                throw new ArgumentOutOfRangeException(Rs.MergeToleranceParameter);

            // Maps a rounded plan key to a vertex index. The first point seen for a key keeps its
            // own X, Y and Z.
            var vertexIndex = new Dictionary<(long, long), int>();
            var vertices = new List<Point3D>();
            var faces = new List<(int, int, int)>(triangles.Count);
            double zMin = double.MaxValue;
            double zMax = double.MinValue;
            long vertexCount;

            foreach (TinTriangle triangle in triangles)
            {
                if (double.IsNaN(triangle.A.Z) || double.IsNaN(triangle.B.Z) || double.IsNaN(triangle.C.Z))
                    continue;
                int ia = AddVertex(triangle.A);
                int ib = AddVertex(triangle.B);
                int ic = AddVertex(triangle.C);
                // A face whose corners merged into fewer than three vertices is dropped, but those
                // vertices have already widened zMin and zMax.
                if (ia != ib && ib != ic && ia != ic)
                    faces.Add((ia, ib, ic));
            }

            // Returning before Validate means the MaxValue/MinValue sentinels never reach
            // validation when no face survives.
            if (faces.Count == 0)
                return new List<ContourLine>();

            ContourGenerator.Validate(options, zMin, zMax);
            // Assigned after all vertices are added because EdgeKey multiplies by it.
            vertexCount = vertices.Count;
            var segmentsByLevel = new Dictionary<long, List<ContourSegment>>();
            double interval = options.Interval;

            foreach (var (ia, ib, ic) in faces)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Point3D a = vertices[ia];
                Point3D b = vertices[ib];
                Point3D c = vertices[ic];
                double low = Math.Min(a.Z, Math.Min(b.Z, c.Z));
                double high = Math.Max(a.Z, Math.Max(b.Z, c.Z));
                // The range is scanned from floor(low/i) to floor(high/i)+1 and then filtered. For
                // example, with i = 1, low = 2 and high = 3.5, indices 2..4 are tried and only
                // level 3 passes, since 2 is not above low and 4 exceeds high.
                long firstIndex = (long)Math.Floor(low / interval);
                long lastIndex = (long)Math.Floor(high / interval) + 1;
                for (long index = firstIndex; index <= lastIndex; index++)
                {
                    double level = MarchingSquares.LevelValue(index, interval);
                    if (!(low < level && level <= high))
                        continue;

                    // The filter guarantees at least one vertex below the level and one at or
                    // above it, so exactly two edges change side.
                    bool aAbove = a.Z >= level;
                    bool bAbove = b.Z >= level;
                    bool cAbove = c.Z >= level;
                    var crossings = new List<(long, Point2D)>(2);
                    if (aAbove != bAbove)
                        crossings.Add((EdgeKey(ia, ib), Interpolate(a, b, level)));
                    if (bAbove != cAbove)
                        crossings.Add((EdgeKey(ib, ic), Interpolate(b, c, level)));
                    if (cAbove != aAbove)
                        crossings.Add((EdgeKey(ic, ia), Interpolate(c, a, level)));

                    if (crossings.Count == 2)
                    {
                        if (!segmentsByLevel.TryGetValue(index, out List<ContourSegment> segments))
                        {
                            segments = new List<ContourSegment>();
                            segmentsByLevel.Add(index, segments);
                        }
                        // Segment ends use edge keys, so two triangles that share an edge give the
                        // same ID at their common crossing.
                        segments.Add(new ContourSegment(crossings[0].Item1, crossings[0].Item2,
                            crossings[1].Item1, crossings[1].Item2));
                    }
                }
            }

            return ContourGenerator.Assemble(segmentsByLevel, options, cancellationToken);

            int AddVertex(Point3D point)
            {
                // For example, with tolerance 0.0001, X values of 10.00004 and 10.00006 round to
                // 100000 and 100001. That puts points only 0.00002 apart into different keys.
                var key = ((long)Math.Round(point.X / mergeTolerance), (long)Math.Round(point.Y / mergeTolerance));
                if (!vertexIndex.TryGetValue(key, out int index))
                {
                    index = vertices.Count;
                    vertices.Add(point);
                    vertexIndex.Add(key, index);
                    if (point.Z < zMin)
                        zMin = point.Z;
                    if (point.Z > zMax)
                        zMax = point.Z;
                }
                return index;
            }

            long EdgeKey(int first, int second)
            {
                // Ordering the pair makes the key independent of direction. With 10 vertices, edge
                // 3-7 and edge 7-3 both give 37.
                if (first >= second)
                    return second * vertexCount + first;
                return first * vertexCount + second;
            }
        }

        /// <summary>Punto en planta donde la arista <paramref name="a"/>-<paramref name="b"/> alcanza la
        /// cota <paramref name="level"/>.</summary>
        private static Point2D Interpolate(Point3D a, Point3D b, double level)
        {
            // Because level lies between a.Z and b.Z, t falls between 0 and 1 and the point stays
            // on the edge.
            double t = (level - a.Z) / (b.Z - a.Z);
            return new Point2D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y));
        }
    }
}
