using System.Globalization;
using System.IO;
using System.Text;
using CYMERIX.TopoMap.Core.Dem;

namespace CYMERIX.TopoMap.Core.Export
{
    /// <summary>
    /// Writes the grid's nodes as comma-separated values — one row per node.
    /// </summary>
    public static class CsvWriter
    {
        public const string Header = "E,N,Z";

        /// <summary>
        /// Saves the grid's nodes as CSV — UTF-8 without BOM, with LF line endings.
        /// </summary>
        public static void Write(string path, ElevationGrid grid)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new System.ArgumentException("A destination path is required.", nameof(path));
            }

            // The NewLine setting is what gives LF endings regardless of platform; the encoding
            // suppresses the BOM.
            using (var streamWriter = new StreamWriter(path, false, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false))
                                      {
                                          NewLine = "\n"
                                      })
            {
                Write(streamWriter, grid);
            }
        }

        /// <summary>
        /// Writes the grid's finite nodes as CSV — a header, then one E,N,Z row per node,
        /// the coordinates in the grid's own UTM zone.
        /// </summary>
        public static void Write(TextWriter writer, ElevationGrid grid)
        {
            if (writer == null)
            {
                throw new System.ArgumentNullException(nameof(writer));
            }

            if (grid == null)
            {
                throw new System.ArgumentNullException(nameof(grid));
            }

            // Only UTM rasters can be written, so the E and N columns are metres in the grid's
            // zone.
            if (grid.Crs.Kind != RasterCrsKind.Utm)
            {
                throw new System.ArgumentException(
                    "The Raster is not in UTM; project it (RasterWarper) before exporting.",
                    nameof(grid));
            }

            writer.WriteLine(Header);

            for (var row = 0; row < grid.Rows; row++)
            {
                double northing = grid.CellCenterY(row);
                for (var column = 0; column < grid.Columns; column++)
                {
                    float z = grid[column, row];
                    // NaN nodes, meaning no data, are omitted, so the row count can be less than
                    // Rows*Columns, and an all-NaN grid gives the header only.
                    if (float.IsNaN(z))
                    {
                        continue;
                    }

                    // The "R" format round-trips the values, and the invariant culture keeps the
                    // decimal point from clashing with the comma separator.
                    writer.Write(grid.CellCenterX(column).ToString("R", Invariant));
                    writer.Write(',');
                    writer.Write(northing.ToString("R", Invariant));
                    writer.Write(',');
                    // Widened to double before formatting so the round-trip text reflects the
                    // stored float value.
                    writer.WriteLine(((double)z).ToString("R", Invariant));
                }
            }
        }

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    }
}
