using System;
using System.Collections.Generic;
using System.Linq;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// Combines multiple DEM grids (downloaded from different tiles) into a single mosaic.
    /// The fact that all have the same origin-aligned 1° grid and cell size (30 m SRTM / 25 m EU-DEM
    /// on the integer grid) makes this straightforward: all are snapped to a common grid and filled.
    /// </summary>
    public static class DemMosaic
    {
        /// <summary>
        /// 60 million float cells is about 240 MB for the data array alone.
        /// </summary>
        private const long MaxMosaicCells = 60000000L;

        /// <param name="parts">The grids to combine (share the same origin + cell size).</param>
        public static ElevationGrid Combine(IReadOnlyList<ElevationGrid> parts)
        {
            if (parts == null || parts.Count == 0)
            {
                throw new ArgumentException("Birleştirilecek ızgara yok.", nameof(parts));
            }
            if (parts.Count == 1)
            {
                // A single part is returned as is, not copied or realigned.
                return parts[0];
            }

            ElevationGrid first = parts[0];
            // The finest cell size among the parts sets the mosaic resolution.
            double cellW = parts.Min(d => d.CellWidth);
            double cellH = parts.Min(d => d.CellHeight);
            double west = parts.Min(d => d.West);
            double east = parts.Max(d => d.East);
            double north = parts.Max(d => d.North);
            double south = parts.Min(d => d.South);

            // Align to the grid (origin: west edge / north edge + whole multiples of the cell height/width).
            west = first.OriginX + Math.Floor((west - first.OriginX) / cellW + 0.001) * cellW;
            north = first.OriginY - Math.Floor((first.OriginY - north) / cellH + 0.001) * cellH;
            // Subtracting 0.001 stops an extent of 10.0004 cells from becoming 11 columns.
            int cols = (int)Math.Ceiling((east - west) / cellW - 0.001);
            int rows = (int)Math.Ceiling((north - south) / cellH - 0.001);

            // Memory guard for very large combined areas.
            if ((long)cols * rows > MaxMosaicCells)
            {
                throw new DemFormatException("Birleşik DEM çok büyük (en fazla 60M hücre). "
                    + "Seçili alan çok geniş; haritayı yakınlaştırıp tekrar deneyin.");
            }

            var data = new float[(long)cols * rows];
            for (int r = 0; r < rows; r++)
            {
                double lat = north - (r + 0.5) * cellH;
                for (int c = 0; c < cols; c++)
                {
                    double lon = west + (c + 0.5) * cellW;
                    float value = float.NaN;
                    // Parts are tried in list order; the first non-NaN value wins, so earlier
                    // parts take priority where they overlap.
                    foreach (ElevationGrid piece in parts)
                    {
                        int pc = (int)Math.Floor((lon - piece.West) / piece.CellWidth);
                        int pr = (int)Math.Floor((piece.North - lat) / piece.CellHeight);
                        if (pc < 0 || pr < 0 || pc >= piece.Columns || pr >= piece.Rows)
                        {
                            continue;
                        }
                        value = piece[pc, pr];
                        if (!float.IsNaN(value))
                        {
                            break;
                        }
                    }
                    // A cell covered by no part, or only by NaN, stays NaN.
                    data[(long)r * cols + c] = value;
                }
            }

            // CRS and vertical datum come from the first part only.
            var mosaic = new ElevationGrid(cols, rows, data, first.Crs, west, north, cellW, cellH)
            {
                VerticalCrsEpsg = first.VerticalCrsEpsg
            };
            // Parça uyarıları (ör. EGM96'ya göre) haritaya/loga ulaşsın; Distinct ile yinelenmesin.
            foreach (string note in parts.SelectMany(d => d.Warnings).Distinct())
            {
                mosaic.Warnings.Add(note);
            }
            return mosaic;
        }
    }
}
