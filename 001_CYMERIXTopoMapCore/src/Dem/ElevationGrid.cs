/*
 * Holds a georeferenced elevation raster as a flat row-major float array, with NaN marking cells
 * that have no data. The constructor checks the dimensions, the value count and that cell sizes
 * are positive before storing anything. Edges and cell centres are derived from the top-left
 * origin, with Y decreasing as the row number grows. Statistics are computed by
 * GridStatistics.Compute on first access and then cached, so later edits through RawValues are not
 * reflected in them.
 */
using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Raster wysokości: macierz liczb zmiennoprzecinkowych o stałym kroku,
/// z georeferencją. Komórki bez danych to <see cref="float.NaN"/>;
/// układ wysokości przenoszony jest w <see cref="VerticalCrsEpsg"/>.
/// </summary>
public sealed class ElevationGrid
{
    /// <summary>
    /// The array is stored as passed in, not copied, so the caller and RawValues share the same
    /// storage.
    /// </summary>
    private readonly float[] _values;
    /// <summary>
    /// Null until Statistics is first read.
    /// </summary>
    private GridStatistics? _statistics;

    public ElevationGrid(
        int columns,
        int rows,
        float[] values,
        RasterCrs crs,
        double originX,
        double originY,
        double cellWidth,
        double cellHeight)
    {
        if (columns < 1 || rows < 1)
            throw new ArgumentOutOfRangeException(nameof(columns), Res.GridDimensionsInvalid);
        if (values is null)
            throw new ArgumentNullException(nameof(values));
        // The long cast keeps the product from overflowing int for very large grids before the
        // comparison; for example, 50000 × 50000 exceeds int.MaxValue.
        if (values.Length != (long)columns * rows)
            throw new ArgumentException(Res.GridValueCountMismatch, nameof(values));
        // The negated comparisons also reject NaN, since NaN fails every comparison.
        if (!(cellWidth > 0) || !(cellHeight > 0))
            throw new ArgumentOutOfRangeException(nameof(cellWidth), Res.GridNegativeCellSize);

        Columns = columns;
        Rows = rows;
        _values = values;
        Crs = crs ?? throw new ArgumentNullException(nameof(crs));
        OriginX = originX;
        OriginY = originY;
        CellWidth = cellWidth;
        CellHeight = cellHeight;
    }

    public int Columns { get; }
    public int Rows { get; }
    public long CellCount => (long)Columns * Rows;

    /// <summary>Układ współrzędnych poziomych rastra.</summary>
    public RasterCrs Crs { get; }

    /// <summary>Lewa krawędź raster w <see cref="Crs"/>.</summary>
    public double OriginX { get; }

    /// <summary>Górna krawędź raster w <see cref="Crs"/>.</summary>
    public double OriginY { get; }

    /// <summary>Szerokość piksela w <see cref="Crs"/> (m lub °).</summary>
    public double CellWidth { get; }

    /// <summary>Wysokość piksela w <see cref="Crs"/>.</summary>
    public double CellHeight { get; }

    public double West => OriginX;
    public double East => OriginX + Columns * CellWidth;

    public double North => OriginY;
    /// <summary>
    /// Example: OriginY 55 with 3600 rows of CellHeight 1/3600 gives South 54.
    /// </summary>
    public double South => OriginY - Rows * CellHeight;

    /// <summary>Kod EPSG układu wysokości — przenoszony do GeoTIFF.</summary>
    public int? VerticalCrsEpsg { get; set; }

    /// <summary>Komunikaty wyjaśniające braki.</summary>
    public IList<string> Warnings { get; } = new List<string>();

    /// <summary>
    /// Row-major indexing: in a 10-column grid, cell (2, 1) is _values[12]. The index is computed
    /// as long so that large grids do not overflow.
    /// </summary>
    public float this[int column, int row] => _values[(long)row * Columns + column];

    public bool IsNoData(int column, int row) => float.IsNaN(this[column, row]);

    public double CellCenterX(int column) => OriginX + (column + 0.5) * CellWidth;
    /// <summary>
    /// Centres sit half a cell in from the edge, and rows count downward from the top, hence the
    /// subtraction.
    /// </summary>
    public double CellCenterY(int row) => OriginY - (row + 0.5) * CellHeight;

    public float[] RawValues => _values;

    public GridStatistics Statistics => _statistics ?? (_statistics = GridStatistics.Compute(_values));
}

public sealed class GridStatistics
{
    private GridStatistics(double minimum, double maximum, double mean, long validCount, long noDataCount)
    {
        Minimum = minimum;
        Maximum = maximum;
        Mean = mean;
        ValidCount = validCount;
        NoDataCount = noDataCount;
    }

    public double Minimum { get; }
    public double Maximum { get; }
    public double Mean { get; }
    public double Relief => Maximum - Minimum;

    public long ValidCount { get; }
    public long NoDataCount { get; }

    internal static GridStatistics Compute(float[] values)
    {
        // Starting at the opposite extremes lets the first valid value replace both.
        double min = double.MaxValue;
        double max = double.MinValue;
        double sum = 0;
        long valid = 0, noData = 0;

        foreach (float v in values)
        {
            if (float.IsNaN(v))
            {
                noData++;
                continue;
            }

            valid++;
            // The sum is kept in double to limit rounding across many float cells.
            sum += v;
            if (v < min) min = v;
            if (v > max) max = v;
        }

        // With no valid cells, Minimum, Maximum and Mean are NaN rather than the starting
        // extremes, so Relief is also NaN. DirectDemClient checks for ValidCount 0 to reject a
        // mosaic with no data.
        return valid == 0
            ? new GridStatistics(double.NaN, double.NaN, double.NaN, 0, noData)
            : new GridStatistics(min, max, sum / valid, valid, noData);
    }
}
