/*
 * Chooses which nodes of an elevation grid to keep when the surface is thinned, and returns a
 * row-major mask indexed row * columns + column. Select first marks the outer frame, the required
 * columns and rows, and every node next to a NaN. It then tiles the grid into blocks of up to 32
 * cells per side and splits each block recursively until BilinearFits accepts it. Marks are only
 * ever set, never cleared, so the order of these steps does not change the result.
 */
namespace CYMERIX.TopoMap.Core.Pipeline
{
    using System;
    using CYMERIX.TopoMap.Core.Dem;

    public static class TerrainSimplifier
    {
        public const double DefaultTolerance = 0.05;

        private const int BlockSize = 32;

        /// <summary>
        /// When mustKeepColumn and mustKeepRow are given, they are indexed by column and row, so
        /// they need at least Columns and Rows entries. A non-positive tolerance, or a grid with
        /// fewer than 3 nodes on either side, keeps every node.
        /// </summary>
        public static bool[] Select(ElevationGrid grid, double tolerance, bool[] mustKeepColumn = null, bool[] mustKeepRow = null)
        {
            if (grid == null)
            {
                throw new ArgumentNullException(fh.gu.aa());
            }

            var columns = grid.Columns;
            var rows = grid.Rows;
            var retained = new bool[(long)columns * rows];
            if (tolerance <= 0 || columns < 3 || rows < 3)
            {
                for (long i = 0; i < retained.Length; i++)
                {
                    retained[i] = true;
                }

                return retained;
            }

            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    var boundary = r == 0 || c == 0 || r == rows - 1 || c == columns - 1;
                    var required = (mustKeepColumn != null && mustKeepColumn[c]) || (mustKeepRow != null && mustKeepRow[r]);
                    if (boundary || required || NearNoData(grid, c, r))
                    {
                        retained[(long)r * columns + c] = true;
                    }
                }
            }

            // Blocks share their edge nodes. With 100 columns the column ranges are 0–32, 32–64,
            // 64–96 and 96–99, the last one clipped to Columns - 1, so every block is at least one
            // cell wide.
            for (var row0 = 0; row0 < rows - 1; row0 += BlockSize)
            {
                for (var column0 = 0; column0 < columns - 1; column0 += BlockSize)
                {
                    var column1 = Math.Min(column0 + BlockSize, columns - 1);
                    var row1 = Math.Min(row0 + BlockSize, rows - 1);
                    SubdivideAndRetain(grid, retained, column0, row0, column1, row1, tolerance);
                }
            }

            return retained;
        }

        /// <summary>
        /// Each call keeps its four corners, so a block that fits costs only four nodes. A block
        /// that fails the fit hands its halves or quarters to further calls, which ends at single
        /// cells where every node is kept.
        /// </summary>
        private static void SubdivideAndRetain(ElevationGrid grid, bool[] retained, int xMin, int yMin, int xMax, int yMax, double tolerance)
        {
            var columns = grid.Columns;
            retained[(long)yMin * columns + xMin] = true;
            retained[(long)yMin * columns + xMax] = true;
            retained[(long)yMax * columns + xMin] = true;
            retained[(long)yMax * columns + xMax] = true;

            if (xMax - xMin <= 1 && yMax - yMin <= 1)
            {
                return;
            }

            if (!BilinearFits(grid, xMin, yMin, xMax, yMax, tolerance))
            {
                var xMid = (xMin + xMax) / 2;
                var yMid = (yMin + yMax) / 2;
                // A side only one cell wide is never split, because its midpoint would equal its
                // minimum and give a zero-width child plus a child identical to the parent,
                // recursing forever. For xMin 0 and xMax 3 the split falls at 1, giving 0–1 and
                // 1–3.
                if (xMax - xMin <= 1)
                {
                    SubdivideAndRetain(grid, retained, xMin, yMin, xMax, yMid, tolerance);
                    SubdivideAndRetain(grid, retained, xMin, yMid, xMax, yMax, tolerance);
                }
                else if (yMax - yMin <= 1)
                {
                    SubdivideAndRetain(grid, retained, xMin, yMin, xMid, yMax, tolerance);
                    SubdivideAndRetain(grid, retained, xMid, yMin, xMax, yMax, tolerance);
                }
                else
                {
                    SubdivideAndRetain(grid, retained, xMin, yMin, xMid, yMid, tolerance);
                    SubdivideAndRetain(grid, retained, xMid, yMin, xMax, yMid, tolerance);
                    SubdivideAndRetain(grid, retained, xMin, yMid, xMid, yMax, tolerance);
                    SubdivideAndRetain(grid, retained, xMid, yMid, xMax, yMax, tolerance);
                }
            }
        }

        /// <summary>
        /// Any NaN fails the block at once, which drives blocks near gaps down to single cells.
        /// Each node is compared with three surfaces through the corners: the bilinear patch, two
        /// triangles cut along the 00–11 diagonal and two cut along the 10–01 diagonal. The block
        /// passes only if all three stay within tolerance at every node.
        /// </summary>
        private static bool BilinearFits(ElevationGrid grid, int xMin, int yMin, int xMax, int yMax, double tolerance)
        {
            var corner00 = grid[xMin, yMin];
            var corner10 = grid[xMax, yMin];
            var corner01 = grid[xMin, yMax];
            var corner11 = grid[xMax, yMax];
            if (float.IsNaN(corner00) || float.IsNaN(corner10) || float.IsNaN(corner01) || float.IsNaN(corner11))
            {
                return false;
            }

            double fieldWidth = xMax - xMin;
            double fieldHeight = yMax - yMin;
            for (var r = yMin; r <= yMax; r++)
            {
                var v = (r - yMin) / fieldHeight;
                for (var c = xMin; c <= xMax; c++)
                {
                    var actual = grid[c, r];
                    if (float.IsNaN(actual))
                    {
                        return false;
                    }

                    var u = (c - xMin) / fieldWidth;
                    // Example: corners 0, 0, 0 and 4 at 00, 10, 01 and 11. At the centre, where u
                    // = v = 0.5, the bilinear value is 1, the 00–11 cut gives 2 and the 10–01 cut
                    // gives 0, so a node of 1 fails any tolerance below 1.
                    var bilinear = corner00 * (1 - u) * (1 - v)
                                 + corner10 * u * (1 - v)
                                 + corner01 * (1 - u) * v
                                 + corner11 * u * v;
                    var upperTriangle = u >= v
                        ? corner00 + u * (corner10 - corner00) + v * (corner11 - corner10)
                        : corner00 + v * (corner01 - corner00) + u * (corner11 - corner01);
                    var lowerTriangle = (u + v) <= 1
                        ? corner00 + u * (corner10 - corner00) + v * (corner01 - corner00)
                        : corner11 + (1 - u) * (corner01 - corner11) + (1 - v) * (corner10 - corner11);
                    if (Math.Abs(actual - bilinear) > tolerance
                     || Math.Abs(actual - upperTriangle) > tolerance
                     || Math.Abs(actual - lowerTriangle) > tolerance)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Scans the 3×3 window including the node itself and skips positions that fall off the
        /// grid.
        /// </summary>
        private static bool NearNoData(ElevationGrid grid, int column, int row)
        {
            for (var dr = -1; dr <= 1; dr++)
            {
                for (var dc = -1; dc <= 1; dc++)
                {
                    var neighborColumn = column + dc;
                    var neighborRow = row + dr;
                    if (neighborColumn >= 0 && neighborRow >= 0 && neighborColumn < grid.Columns && neighborRow < grid.Rows
                     && float.IsNaN(grid[neighborColumn, neighborRow]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
