using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Remuestreo de una rejilla de altitudes a la rejilla exacta del encuadre UTM. Cada nodo
/// de la rejilla destino se busca por interpolación bilineal en la de OpenTopography,
/// dejando fuera de su dominio cualquier nodo que caiga sobre un hueco (media ponderada
/// normalizada por los pesos VÁLIDOS) o fuera de la fuente: el resultado tiene celdas NaN.
/// </summary>
public static class GridResampler
{
    /// <summary>
    /// Límite de seguridad: una rejilla destino más grande que esto casi con certeza
    /// responde a una combinación de celda y medidas incorrecta (o a un encuadre erróneo),
    /// y materializarla exhaustaría la memoria.
    /// </summary>
    private const long MaximumTargetNodes = 60_000_000;

    /// <summary>
    /// Builds the target layout clipped to the source's real coverage, samples every node in
    /// parallel and returns the grid with the count of nodes that fell outside the source.
    /// Cancelling the token stops the loop with an OperationCanceledException.
    /// </summary>
    public static ResampleResult Resample(
        ElevationGrid source,
        UtmEnvelope target,
        double cellSize,
        CancellationToken cancellationToken = default)
    {
        if (source is null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        // The layout is clipped to what the source actually covers, so nodes beyond the DEM are
        // not even generated. The node limit is checked before the int casts below, and 60,000,000
        // always fits in an int.
        var layout = UtmGridLayout.Create(target, cellSize, SourceCoverage(source, target.Zone));
        if (layout.NodeCount > MaximumTargetNodes)
        {
            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "La rejilla destino sería de {0} nodos, demasiados para remuestrearla; " +
                    "revisa la unidad de las medidas y que los números de los bordes estén en metros.",
                    layout.NodeCount));
        }

        int columns = (int)layout.Columns;
        int rows = (int)layout.Rows;
        // The product is taken as long, so a large row count times a column count cannot wrap
        // before the limit check has any effect.
        var values = new float[(long)columns * rows];
        long noData = 0;
        UtmZone zone = layout.Zone;

        // Cada hilo escribe filas disjuntas de la salida y las estadísticas se acumulan de
        // forma local por bloque: no hay ninguna escritura compartida en el bucle caliente.
        ParallelOptions options = new() { CancellationToken = cancellationToken };
        // The local init, body and finally overload gives each worker its own counter.
        // Interlocked.Add merges the counters once per worker, not once per node.
        Parallel.For(
            0, rows, options,
            () => 0L,
            (row, _, partial) =>
            {
                double northing = layout.NorthingOf(row);
                // Row-major layout: node (column, row) lives at row * columns + column, so rows
                // written by different threads never overlap.
                long rowStart = (long)row * columns;
                for (int column = 0; column < columns; column++)
                {
                    double easting = layout.EastingOf(column);
                    // For a source in the same UTM zone, the two outputs hold easting and
                    // northing, not degrees. They are always the source's own coordinates, which
                    // is what Sample expects.
                    ToSourceCoordinate(source, zone, easting, northing,
                        out double longitude, out double latitude);
                    float value = Sample(source, longitude, latitude, out bool outside);
                    // Only nodes outside the raster are counted. A node inside the raster whose
                    // four neighbours are all gaps is still NaN but is not counted here.
                    if (outside)
                    {
                        partial++;
                    }
                    values[rowStart + column] = value;
                }
                return partial;
            },
            partial => Interlocked.Add(ref noData, partial));

        // Centro de la celda superior izquierda respecto de su esquina = mitad del paso.
        double halfStep = cellSize / 2.0;
        // The layout gives cell centres, and the grid origin is the outer corner. For example,
        // with a first easting of 500005, a first northing of 4600095 and a 10 m cell, the origin
        // is (500000, 4600100).
        double originX = layout.FirstEasting - halfStep;
        double originY = layout.FirstNorthing + halfStep;
        ElevationGrid grid = new(
            columns, rows, values,
            RasterCrs.Utm(zone),
            originX, originY, cellSize, cellSize)
        {
            // La referencia vertical de la fuente se conserva en la rejilla remuestreada.
            VerticalCrsEpsg = source.VerticalCrsEpsg
        };
        return new ResampleResult(grid, layout, noData);
    }

    /// <summary>
    /// Encuadre UTM, en la zona indicada, que queda dentro del dominio real de la fuente:
    /// se recorren sus cuatro bordes en varios puntos y se toma el rectángulo interior,
    /// recortado en un milímetro por cada lado.
    /// </summary>
    internal static UtmEnvelope SourceCoverage(ElevationGrid source, UtmZone zone)
    {
        // Each bound starts at its most permissive value and only tightens. After the loop it is
        // the innermost edge of the source seen from the target zone, because a projected
        // geographic box has curved sides.
        double demWest = double.MinValue, demSouth = double.MinValue;
        double demEast = double.MaxValue, demNorth = double.MaxValue;
        for (int row = 0; row <= EnvelopeSamples; row++)
        {
            // With 16 samples, fraction runs from 0 to 1 in steps of 1/16, giving 17 points on
            // each edge, corners included.
            double fraction = row / (double)EnvelopeSamples;
            double longitude = source.West + ((source.East - source.West) * fraction);
            double latitude = source.South + ((source.North - source.South) * fraction);
            UtmPoint westPoint = ToUtmCoordinate(source, zone, source.West, latitude);
            UtmPoint eastPoint = ToUtmCoordinate(source, zone, source.East, latitude);
            UtmPoint southPoint = ToUtmCoordinate(source, zone, longitude, source.South);
            UtmPoint northPoint = ToUtmCoordinate(source, zone, longitude, source.North);
            demWest = Math.Max(demWest, westPoint.Easting);
            demEast = Math.Min(demEast, eastPoint.Easting);
            demSouth = Math.Max(demSouth, southPoint.Northing);
            demNorth = Math.Min(demNorth, northPoint.Northing);
        }

        // The 1 mm inset keeps nodes on the edge from landing a rounding error outside the source.
        // The Math.Max calls keep the envelope from inverting when the source is narrower than 2
        // mm.
        const double Epsilon = 0.001;
        return new UtmEnvelope(
            demWest + Epsilon,
            demSouth + Epsilon,
            Math.Max(demWest + Epsilon, demEast - Epsilon),
            Math.Max(demSouth + Epsilon, demNorth - Epsilon),
            zone);
    }

    /// <summary>
    /// Lleva un nodo de la rejilla destino (UTM de escritura) a la CRS de la fuente: sin
    /// transformar si la fuente ya está en esa zona, a geográficas si la fuente es
    /// geográfica, y a la zona UTM de la fuente en otro caso.
    /// </summary>
    private static void ToSourceCoordinate(
        ElevationGrid source, UtmZone target, double easting, double northing,
        out double longitude, out double latitude)
    {
        RasterCrs crs = source.Crs;
        // No projection is needed in this case. The target coordinates are already in the source's
        // CRS.
        if (crs.Kind == RasterCrsKind.Utm && crs.Zone!.Value == target)
        {
            longitude = easting;
            latitude = northing;
            return;
        }

        GeoPoint point = CoordinateTransformer.ToGeographic(new UtmPoint(easting, northing, target));
        if (crs.Kind == RasterCrsKind.Geographic)
        {
            longitude = point.Longitude;
            latitude = point.Latitude;
            return;
        }

        // A source in another UTM zone is reached through geographic coordinates, with two
        // projections per node.
        UtmPoint inSource = CoordinateTransformer.ToUtm(point, crs.Zone!.Value);
        longitude = inSource.Easting;
        latitude = inSource.Northing;
    }

    private static UtmPoint ToUtmCoordinate(
        ElevationGrid source, UtmZone zone, double longitude, double latitude)
    {
        RasterCrs crs = source.Crs;
        if (crs.Kind == RasterCrsKind.Geographic)
        {
            return CoordinateTransformer.ToUtm(
                new GeoPoint(latitude, longitude),
                zone);
        }

        // Lo habitual: la fuente ya va en el encuadre, sin un solo transform.
        if (crs.Zone!.Value == zone)
        {
            // This is the same zone, so the inputs are already easting and northing and are passed
            // through unchanged.
            return new UtmPoint(longitude, latitude, zone);
        }

        return CoordinateTransformer.ToUtm(
            CoordinateTransformer.ToGeographic(
                new UtmPoint(longitude, latitude, crs.Zone.Value)),
            zone);
    }

    private const int EnvelopeSamples = 16;

    /// <summary>
    /// Interpolación bilineal entre los cuatro nodos que rodean el punto, con los pesos
    /// VÁLIDOS normalizados: un nodo sobre un hueco no aporta, y el resto se reparte en
    /// proporción a su peso. Un punto fuera del raster devuelve NaN con
    /// <paramref name="outside"/> = true; si todos los nodos son huecos también es NaN.
    /// </summary>
    internal static float Sample(ElevationGrid grid, double x, double y, out bool outside)
    {
        // Converts to fractional indices of cell centres. For example, with OriginX 1000, a 10 m
        // cell and x = 1025, fx = 2.5 - 0.5 = 2.0, which is exactly the centre of column 2. fy
        // grows downward because rows run from north to south.
        double fx = ((x - grid.OriginX) / grid.CellWidth) - 0.5;
        double fy = ((grid.OriginY - y) / grid.CellHeight) - 0.5;

        // Up to half a cell beyond the outer centres still counts as inside, plus about 1e-9 of
        // tolerance. Those border points take their value from the clamped edge nodes.
        outside = fx < -0.500000001 || fx > grid.Columns - 0.5 + 1e-9 ||
                  fy < -0.500000001 || fy > grid.Rows - 0.5 + 1e-9;
        if (outside)
        {
            return float.NaN;
        }

        int column0 = (int)Math.Floor(fx);
        int row0 = (int)Math.Floor(fy);
        double dx = fx - column0;
        double dy = fy - row0;

        // Clamping maps the out-of-range neighbour of a border point onto the edge node. Its
        // weight then adds to that edge value, instead of the index going out of bounds.
        int column0c = Clamp(column0, grid.Columns);
        int column1c = Clamp(column0 + 1, grid.Columns);
        int row0c = Clamp(row0, grid.Rows);
        int row1c = Clamp(row0 + 1, grid.Rows);

        double sum = 0;
        double weightSum = 0;
        Accumulate(grid[column0c, row0c], (1 - dx) * (1 - dy), ref sum, ref weightSum);
        Accumulate(grid[column1c, row0c], dx * (1 - dy), ref sum, ref weightSum);
        Accumulate(grid[column0c, row1c], (1 - dx) * dy, ref sum, ref weightSum);
        Accumulate(grid[column1c, row1c], dx * dy, ref sum, ref weightSum);

        // Dividing by the weight of the valid nodes only renormalises around gaps. For example, if
        // one corner is NaN and the remaining weights sum to 0.75, the result is their weighted
        // sum / 0.75. If the weight is near zero, every usable node was a gap.
        return weightSum > 1e-12 ? (float)(sum / weightSum) : float.NaN;
    }

    private static void Accumulate(float value, double weight, ref double sum, ref double weightSum)
    {
        // Zero weights are skipped so that a gap sitting exactly on a cell centre does not turn
        // the sample into NaN.
        if (float.IsNaN(value) || weight <= 0)
        {
            return;
        }

        sum += value * weight;
        weightSum += weight;
    }

    private static int Clamp(int index, int count) => index < 0 ? 0 : (index >= count ? count - 1 : index);
}
