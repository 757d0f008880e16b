using System;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// Computes the survey grid diagnostics before a report option is selected.
    /// </summary>
    public static class GridEstimator
    {
        /// <summary>Default report safety ceiling after polygon masking.</summary>
        public const int DefaultMaxPoints = 10000;

        /// <summary>Estimates the interpolation grid for a full UTM envelope.</summary>
        public static GridEstimate Estimate(UtmEnvelope envelope, double cellSize)
        {
            // The column and row counts come from the layout, so this estimate uses the same
            // origin quantization as the real grid.
            var layout = UtmGridLayout.Create(envelope, cellSize);
            return new GridEstimate(layout.Columns, layout.Rows, cellSize);
        }

        /// <summary>
        /// Estimates the masked report grid for a single UTM polygon ring without
        /// allocating a point record for every grid cell.
        /// </summary>
        public static long EstimatePolygon(System.Collections.Generic.IReadOnlyList<Point2D> ring,
            UtmZone zone, double cellSize)
        {
            if (ring == null || ring.Count < 3)
                throw new ArgumentException("At least three polygon vertices are required.",
                    nameof(ring));

            // The envelope of the projected ring is built here; its layout gives the row northings
            // and the first easting used below.
            var minEasting = double.MaxValue;
            var minNorthing = double.MaxValue;
            var maxEasting = double.MinValue;
            var maxNorthing = double.MinValue;
            foreach (var vertex in ring)
            {
                minEasting = Math.Min(minEasting, vertex.X);
                maxEasting = Math.Max(maxEasting, vertex.X);
                minNorthing = Math.Min(minNorthing, vertex.Y);
                maxNorthing = Math.Max(maxNorthing, vertex.Y);
            }

            var envelope = new UtmEnvelope(minEasting, minNorthing, maxEasting, maxNorthing, zone);
            var layout = UtmGridLayout.Create(envelope, cellSize);
            long count = 0;
            var scanline = new System.Collections.Generic.List<double>();
            // Rows are scanned one by one, so the cost grows with rows times vertices, not with
            // the cell count.
            for (long row = 0; row < layout.Rows; row++)
            {
                var northing = layout.NorthingOf(row);
                scanline.Clear();
                // The same even-odd edge predicate used by PolygonMath.Contains,
                // without per-cell vertex scans.
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    var a = ring[i];
                    var b = ring[j];
                    // Half-open vertex crossing means a vertex lying on the scanline counts once,
                    // which keeps the crossing count even.
                    if (a.Y > northing != b.Y > northing)
                        scanline.Add(a.X + (northing - a.Y) * (b.X - a.X) / (b.Y - a.Y));
                }

                // Sorted crossings pair up as enter/exit spans under the even-odd rule.
                scanline.Sort();
                for (int i = 0; i + 1 < scanline.Count; i += 2)
                {
                    // Cells strictly inside the span are counted, with the ceiling taken at the
                    // start and the floor at the end, then clamped to the layout columns. For
                    // example, a span from 3.2 to 17.9 cells counts cells 4 through 17, which is
                    // 14.
                    var startCell = Math.Max(0L,
                        (long)Math.Ceiling((scanline[i] - layout.FirstEasting) / cellSize));
                    var endCell = Math.Min(layout.Columns - 1,
                        (long)Math.Floor((scanline[i + 1] - layout.FirstEasting) / cellSize));
                    if (endCell >= startCell) count += endCell - startCell + 1;
                }
            }

            // Boundary sampling adds points along the perimeter at roughly one
            // cell-size interval.
            return count + (long)Math.Ceiling(PolygonMath.Perimeter(ring) / cellSize);
        }

        /// <summary>
        /// Raises the grid cell size to the smallest whole-metre value whose
        /// full-rectangle estimate is at or below <paramref name="maxPoints"/>.
        /// </summary>
        public static double SuggestCellSize(UtmEnvelope envelope,
            int maxPoints = DefaultMaxPoints, double minimumCellSize = 1.0)
        {
            if (envelope == null) throw new ArgumentNullException(nameof(envelope));
            // With fewer than four points, the square-root bound and the loop below would give
            // grids too coarse to mean anything.
            if (maxPoints < 4)
                throw new ArgumentOutOfRangeException(nameof(maxPoints), maxPoints,
                    "The point limit must be at least 4.");

            // The requested minimum is rounded up to a whole metre, and never below 1 m.
            var candidate = Math.Sqrt(envelope.Width * envelope.Height / maxPoints);
            var value = Math.Max(Math.Ceiling(Math.Max(minimumCellSize, candidate)), 1.0);

            // The continuous area bound can be optimistic after the grid origin is
            // quantized to a whole metre. Increment until the actual layout fits.
            while (Estimate(envelope, value).PointCount > maxPoints) value++;
            return value;
        }
    }

    /// <summary>Full-envelope interpolation grid diagnostics.</summary>
    public sealed class GridEstimate
    {
        /// <summary>Creates the immutable diagnostic record.</summary>
        public GridEstimate(long columns, long rows, double cellSize)
        {
            // The values are stored as given; no check is made that they are positive.
            Columns = columns;
            Rows = rows;
            CellSize = cellSize;
        }

        /// <summary>Easting lattice columns.</summary>
        public long Columns { get; }

        /// <summary>Northing lattice rows.</summary>
        public long Rows { get; }

        /// <summary>Square interpolation cell size in metres.</summary>
        public double CellSize { get; }

        /// <summary>Exact rectangular grid size, independent of final polygon masking.</summary>
        public long PointCount => Columns * Rows;

        /// <summary>True when the full grid alone cannot fit the supplied report limit.</summary>
        public bool Exceeds(int maxPoints = GridEstimator.DefaultMaxPoints) => PointCount > maxPoints;
    }
}
