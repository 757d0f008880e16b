using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Un segmento de isolínea: extremos + IDs de la arista de malla que cruza cada uno
    /// (estables entre celdas adyacentes, que así comparten el extremo).</summary>
    internal readonly struct ContourSegment
    {
        public ContourSegment(long v1, Point2D p1, long v2, Point2D p2)
        {
            V1 = v1;
            P1 = p1;
            V2 = v2;
            P2 = p2;
        }

        public long V1 { get; }
        public Point2D P1 { get; }
        public long V2 { get; }
        public Point2D P2 { get; }
    }

    /// <summary>Marching squares sobre una malla regular (docs/05 §3.1): cada celda 2×2 de
    /// <see cref="ElevationGrid"/> clasifica sus esquinas contra el nivel (≥ → 1) y emite los segmentos
    /// que lo cruzan, con interpolación lineal sobre cada arista. Cada cruce se identifica por la arista
    /// de la malla, de modo que las celdas vecinas comparten los extremos. Las sillas se deciden con la
    /// media de las cuatro esquinas.</summary>
    internal static class MarchingSquares
    {
        // Aristas de la celda.
        private const int Bottom = 0;
        private const int Right = 1;
        private const int Top = 2;
        private const int Left = 3;

        //                TL (col,   row+1)      TR (col+1, row+1)
        //
        //                BL (col,   row)        BR (col+1, row)
        private const int BottomLeft = 8;
        /// <summary>
        /// Corner bits for the case index: BL=8, BR=4, TR=2, TL=1. For example, case 5 means BR and
        /// TL are at or above the level.
        /// </summary>
        private const int BottomRight = 4;
        private const int TopRight = 2;
        private const int TopLeft = 1;

        /// <summary>Cota del nivel de índice <paramref name="levelIndex"/>, redondeada a 9 decimales
        /// para evitar ruido de coma flotante.</summary>
        public static double LevelValue(long levelIndex, double interval)
        {
            // Rounding keeps the same index giving the same level across cells, for example 3 ×
            // 0.1 = 0.30000000000000004 becomes 0.3.
            return System.Math.Round(levelIndex * interval, 9);
        }

        /// <summary>Genera los segmentos de isolínea de todos los niveles múltiplos de
        /// <paramref name="interval"/>. Las celdas con algún NaN en sus esquinas se omiten (huecos del
        /// DEM y fuera del bbox).</summary>
        /// <returns>Segmentos agrupados por nivel: índice de nivel → segmentos.</returns>
        public static Dictionary<long, List<ContourSegment>> MarchSegments(
            ElevationGrid grid, double interval, System.Threading.CancellationToken cancellationToken = default)
        {
            int cols = grid.Columns;
            int rows = grid.Rows;
            var segmentsByLevel = new Dictionary<long, List<ContourSegment>>();
            // With fewer than two rows or columns there is no 2×2 cell at all.
            if (cols < 2 || rows < 2)
                return segmentsByLevel;

            // The center coordinates are computed once so that the cell loop does not recompute
            // them.
            var columnX = new double[cols];
            var rowY = new double[rows];
            for (int c = 0; c < cols; c++)
                columnX[c] = grid.CellCenterX(c);
            for (int r = 0; r < rows; r++)
                rowY[r] = grid.CellCenterY(r);

            var cell = new CellRing(grid, columnX, rowY);

            for (int row = 0; row < rows - 1; row++)
            {
                // Cancellation is checked once per row to keep the check cheap.
                cancellationToken.ThrowIfCancellationRequested();
                for (int col = 0; col < cols - 1; col++)
                {
                    if (!cell.Load(col, row))
                        continue;
                    // The range is widened by one at the top. The Min < level ≤ Max filter then
                    // keeps only the levels that actually cross the cell.
                    long firstIndex = (long)System.Math.Floor(cell.Min / interval);
                    long lastIndex = (long)System.Math.Floor(cell.Max / interval) + 1;
                    for (long index = firstIndex; index <= lastIndex; index++)
                    {
                        double level = LevelValue(index, interval);
                        // The level must be strictly above Min, so a level equal to the cell
                        // minimum produces nothing. A level equal to the maximum is counted, which
                        // matches the ≥ classification.
                        if (!(cell.Min < level && level <= cell.Max)) // sin cruce
                            continue;
                        if (!segmentsByLevel.TryGetValue(index, out List<ContourSegment> segments))
                        {
                            segments = new List<ContourSegment>();
                            segmentsByLevel.Add(index, segments);
                        }
                        cell.GenerateSegments(level, segments);
                    }
                }
            }

            return segmentsByLevel;
        }

        /// <summary>Celda de la malla reutilizable: sus cuatro esquinas, su mínimo y su máximo.</summary>
        private sealed class CellRing
        {
            private readonly ElevationGrid grid;
            private readonly double[] columnX;
            private readonly double[] rowY;
            /// <summary>
            /// Stored as long so that the edge IDs are computed in 64 bits.
            /// </summary>
            private readonly long columns;

            private int column;  // esquina inferior izquierda de la celda
            private int row;
            private double bottomLeft, bottomRight, topRight, topLeft;

            public CellRing(ElevationGrid grid, double[] xs, double[] ys)
            {
                this.grid = grid;
                columnX = xs;
                rowY = ys;
                columns = grid.Columns;
            }

            public double Min { get; private set; }
            public double Max { get; private set; }

            /// <summary>Carga las esquinas de la celda (col, row) — col ∈ [0, cols-2],
            /// row ∈ [0, rows-2] — y sus mínimo/máximo. <c>false</c> si alguna esquina es NaN.</summary>
            public bool Load(int col, int row)
            {
                column = col;
                this.row = row;

                bottomLeft = grid[col, row];
                bottomRight = grid[col + 1, row];
                topRight = grid[col + 1, row + 1];
                topLeft = grid[col, row + 1];

                // One NaN corner discards the whole cell, which leaves a gap in the line.
                if (double.IsNaN(bottomLeft) || double.IsNaN(bottomRight) ||
                    double.IsNaN(topRight) || double.IsNaN(topLeft))
                    return false;

                Min = System.Math.Min(System.Math.Min(bottomLeft, bottomRight), System.Math.Min(topRight, topLeft));
                Max = System.Math.Max(System.Math.Max(bottomLeft, bottomRight), System.Math.Max(topRight, topLeft));
                return true;
            }

            /// <summary>Genera los segmentos de la isolínea <paramref name="level"/> contenidos en esta
            /// celda; los añade a <paramref name="output"/>.</summary>
            public void GenerateSegments(double level, List<ContourSegment> output)
            {
                // Cases 0 and 15, all corners below or all above, emit no segment.
                switch ((bottomLeft >= level ? BottomLeft : 0) | (bottomRight >= level ? BottomRight : 0)
                        | (topRight >= level ? TopRight : 0) | (topLeft >= level ? TopLeft : 0))
                {
                    case 1: AddSegment(level, Left, Top, output); break;
                    case 2: AddSegment(level, Top, Right, output); break;
                    case 3: AddSegment(level, Left, Right, output); break;
                    case 4: AddSegment(level, Bottom, Right, output); break;
                    case 6: AddSegment(level, Bottom, Top, output); break;
                    case 7: AddSegment(level, Bottom, Left, output); break;
                    case 8: AddSegment(level, Bottom, Left, output); break;
                    case 9: AddSegment(level, Bottom, Top, output); break;
                    case 11: AddSegment(level, Bottom, Right, output); break;
                    case 12: AddSegment(level, Left, Right, output); break;
                    case 13: AddSegment(level, Top, Right, output); break;
                    case 14: AddSegment(level, Left, Top, output); break;
                    // ---- sillas: se deciden con la media de las cuatro esquinas ----
                    case 5: // BR+TL por encima
                        // In a saddle the center mean decides whether the high corners are joined
                        // through the middle.
                        if (CenterAbove(level)) { AddSegment(level, Bottom, Left, output); AddSegment(level, Top, Right, output); }
                        else { AddSegment(level, Bottom, Right, output); AddSegment(level, Left, Top, output); }
                        break;
                    case 10: // BL+TR por encima
                        if (CenterAbove(level)) { AddSegment(level, Bottom, Right, output); AddSegment(level, Left, Top, output); }
                        else { AddSegment(level, Bottom, Left, output); AddSegment(level, Top, Right, output); }
                        break;
                }
            }

            /// <summary>Desempate de las sillas: el centro de la celda, media de las cuatro esquinas.</summary>
            private bool CenterAbove(double level) => (bottomLeft + bottomRight + topRight + topLeft) / 4.0 >= level;

            private void AddSegment(double level, int edgeA, int edgeB, List<ContourSegment> output)
            {
                Point2D p1 = EdgePoint(level, edgeA, out long v1);
                Point2D p2 = EdgePoint(level, edgeB, out long v2);
                output.Add(new ContourSegment(v1, p1, v2, p2));
            }

            /// <summary>Cruce del nivel con un borde de la celda y el ID de la arista de malla.</summary>
            private Point2D EdgePoint(double level, int edge, out long edgeId)
            {
                int c = column;
                int r = row;
                switch (edge)
                {
                    case Bottom:
                        edgeId = HorizontalEdgeId(c, r);
                        return Lerp(level, bottomLeft, columnX[c], rowY[r], bottomRight, columnX[c + 1], rowY[r]);
                    case Top:
                        edgeId = HorizontalEdgeId(c, r + 1);
                        return Lerp(level, topLeft, columnX[c], rowY[r + 1], topRight, columnX[c + 1], rowY[r + 1]);
                    case Left:
                        edgeId = VerticalEdgeId(c, r);
                        return Lerp(level, bottomLeft, columnX[c], rowY[r], topLeft, columnX[c], rowY[r + 1]);
                    default:
                        edgeId = VerticalEdgeId(c + 1, r);
                        return Lerp(level, bottomRight, columnX[c + 1], rowY[r], topRight, columnX[c + 1], rowY[r + 1]);
                }
            }

            private long HorizontalEdgeId(int col, int row)
            {
                // Horizontal edges take even IDs and vertical edges odd IDs. The right edge of one
                // cell gets the same ID as the left edge of the next, so the welder joins them.
                return 2L * (row * columns + col);
            }

            private long VerticalEdgeId(int col, int row)
            {
                return 2L * (row * columns + col) + 1L;
            }

            /// <summary>Punto del nivel <paramref name="level"/> entre dos esquinas de una arista.</summary>
            private static Point2D Lerp(double level, double za, double ax, double ay,
                                       double zb, double bx, double by)
            {
                // zb never equals za here, because the level is only crossed on an edge whose ends
                // fall on opposite sides of it.
                double t = (level - za) / (zb - za);
                return new Point2D(ax + (t * (bx - ax)), ay + (t * (by - ay)));
            }
        }
    }
}
