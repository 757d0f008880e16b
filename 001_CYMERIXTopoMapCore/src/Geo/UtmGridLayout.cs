using System;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// The node lattice of a grid, in UTM.
    ///
    /// The lattice is aligned to whole multiples of the cell size rather than simply wrapping
    /// the envelope's corners. That way the nodes of two extents computed at the same
    /// resolution always coincide, whatever point within a cell their corners sit at.
    /// </summary>
    public sealed class UtmGridLayout
    {
        /// <summary>Tolerance when rounding envelope coordinates to whole cell indices.</summary>
        private const double Epsilon = 1.0e-09;

        /// <summary>
        /// Row 0 is the northern-most row, so northings decrease with the row index, as in the
        /// NorthingOf and LastNorthing members below.
        /// </summary>
        private UtmGridLayout(double firstEasting, double firstNorthing, long columns, long rows, double cellSize, UtmZone zone)
        {
            FirstEasting = firstEasting;
            FirstNorthing = firstNorthing;
            Columns = columns;
            Rows = rows;
            CellSize = cellSize;
            Zone = zone;
        }

        /// <summary>Easting of the first (west-most) column of nodes.</summary>
        public double FirstEasting
        {
            get;
        }

        /// <summary>Northing of the first (northern-most) row of nodes.</summary>
        public double FirstNorthing
        {
            get;
        }

        /// <summary>Number of node columns.</summary>
        public long Columns
        {
            get;
        }

        /// <summary>Number of node rows.</summary>
        public long Rows
        {
            get;
        }

        /// <summary>Node spacing in metres.</summary>
        public double CellSize
        {
            get;
        }

        public UtmZone Zone
        {
            get;
        }

        /// <summary>Total number of nodes.</summary>
        public long NodeCount =>
            Columns * Rows;

        public double LastEasting =>
            FirstEasting + ((Columns - 1) * CellSize);

        public double LastNorthing =>
            FirstNorthing - ((Rows - 1) * CellSize);

        public double EastingOf(long column) =>
            FirstEasting + (column * CellSize);

        public double NorthingOf(long row) =>
            FirstNorthing - (row * CellSize);

        /// <summary>
        /// True when a UTM limit trimmed the lattice below the whole-cell covering of
        /// the envelope.
        /// </summary>
        public bool TrimmedToLimit
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds the node lattice of an envelope at a given resolution: the whole multiples of
        /// <paramref name="cellSize"/> covering the envelope, trimmed to those lying within
        /// <paramref name="limit"/> when one is given.
        /// </summary>
        public static UtmGridLayout Create(UtmEnvelope envelope, double cellSize, UtmEnvelope limit = null)
        {
            if (envelope == null)
            {
                throw new ArgumentNullException(nameof(envelope));
            }

            if (!(cellSize > 0.0) || double.IsInfinity(cellSize))
            {
                throw new ArgumentOutOfRangeException(
                    nameof(cellSize),
                    cellSize,
                    "The node-lattice resolution must be a finite positive number of metres.");
            }

            // Whole cell indices covering the envelope.
            long firstColumn = (long)Math.Floor((envelope.MinEasting / cellSize) + Epsilon);
            long lastColumn = (long)Math.Ceiling((envelope.MaxEasting / cellSize) - Epsilon);
            long firstRow = (long)Math.Floor((envelope.MinNorthing / cellSize) + Epsilon);
            long lastRow = (long)Math.Ceiling((envelope.MaxNorthing / cellSize) - Epsilon);
            var trimmed = false;

            if (limit != null)
            {
                // The limit is rounded inwards, the reverse of the envelope, so every kept node
                // lies inside the limit.
                long limitFirstColumn = (long)Math.Ceiling((limit.MinEasting / cellSize) - Epsilon);
                long limitLastColumn = (long)Math.Floor((limit.MaxEasting / cellSize) + Epsilon);
                long limitFirstRow = (long)Math.Ceiling((limit.MinNorthing / cellSize) - Epsilon);
                long limitLastRow = (long)Math.Floor((limit.MaxNorthing / cellSize) + Epsilon);
                // Set only when the limit actually removed indices; an envelope already inside the
                // limit reports false.
                trimmed = firstColumn < limitFirstColumn
                          || lastColumn > limitLastColumn
                          || firstRow < limitFirstRow
                          || lastRow > limitLastRow;
                firstColumn = Math.Max(firstColumn, limitFirstColumn);
                lastColumn = Math.Min(lastColumn, limitLastColumn);
                firstRow = Math.Max(firstRow, limitFirstRow);
                lastRow = Math.Min(lastRow, limitLastRow);
                if (lastColumn < firstColumn || lastRow < firstRow)
                {
                    throw new ArgumentException(
                        "The node lattice's envelope must intersect the UTM limit's envelope for the limit to be able to trim it.");
                }
            }

            // The first northing is the top row, lastRow*cellSize. For example, an envelope of N
            // 1003..1027 at cellSize 10 gives rows 100..103, which is 4 rows starting at 1030.
            return new UtmGridLayout(
                        firstColumn * cellSize,
                        lastRow * cellSize,
                        (lastColumn - firstColumn) + 1,
                        (lastRow - firstRow) + 1,
                        cellSize,
                        envelope.Zone)
                    {
                        TrimmedToLimit = trimmed
                    };
        }
    }
}
