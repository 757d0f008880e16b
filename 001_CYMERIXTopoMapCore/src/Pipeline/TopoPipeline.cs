/*
 * Turns a terrain request into a UTM elevation grid, optional contours, statistics and a list of
 * warnings. RunAsync works in a fixed order: validate, get the DEM from a local path or the
 * repository, read it, settle the bounds and UTM zone, check area limits, pick a cell size and
 * check the point count, resample, mask to the polygon, contour and clip, then summarise. Problems
 * with the request are thrown as TopoValidationException, and softer issues are collected as
 * warnings in the returned result.
 */
namespace CYMERIX.TopoMap.Core.Pipeline
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CYMERIX.TopoMap.Core.Contours;
    using CYMERIX.TopoMap.Core.Dem;
    using CYMERIX.TopoMap.Core.Geo;

    public sealed class TopoPipeline
    {
        /// <summary>
        /// A point count above this limit aborts the run, while exceeding request.MaxPoints but
        /// staying within this limit only adds a warning.
        /// </summary>
        public const int HardMaxPoints = 1500000;

        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Can be null, since only requests that do not use a local file need it; those requests
        /// then fail with InvalidOperationException.
        /// </summary>
        private readonly DemRepository repository;

        public TopoPipeline(DemRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Progress is reported at 0, 0.05, through 0.40 during download, then 0.42, 0.50, 0.80
        /// (only when contours are generated) and 1.0. When only a polygon is given, request.Area
        /// is written back, so the caller's request object changes.
        /// </summary>
        public async Task<TopoResult> RunAsync(
            TopoRequest request,
            IProgress<PipelineProgress> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (request == null)
            {
                throw new ArgumentNullException(fh.gu.eX());
            }

            // 1. Валидация
            Report(progress, PipelineStage.Validating, 0.0, fh.gu.ex());
            var errors = request.Validate();
            if (errors.Count > 0)
            {
                throw new TopoValidationException(string.Join(fh.gu.BH(), errors));
            }

            // Area is filled from the polygon bounds before the coverage check, so CheckCoverage,
            // the download and CheckArea all see an area. After this step, Area is null only when
            // neither an area nor a polygon was given.
            if (request.Polygon != null && request.Area == null)
            {
                request.Area = request.Polygon.Bounds;
            }

            var warnings = new List<string>();

            // 2. Получение файла ЦМР — из локального источника или из репозитория
            string demPath = null;
            DemFile demFile = null;
            if (request.UsesLocalFile)
            {
                demPath = request.LocalFilePath;
            }
            else
            {
                // Coverage and size limits are checked before the repository is required, so those
                // errors are reported even when no repository was supplied.
                CheckCoverage(request, warnings);
                if (repository == null)
                {
                    throw new InvalidOperationException(fh.gu.eY());
                }

                Report(progress, PipelineStage.Downloading, 0.05, fh.gu.ey() + request.Source.Code + fh.gu.dO());
                // Download byte counts are mapped into the 0.05–0.40 band; no relay is built when
                // there is no progress listener.
                var downloadProgress = progress == null
                    ? null
                    : new ProgressRelay(progress, request.Source.Code);

                demFile = await repository
                    .GetAsync(request.Source, request.Area, request.ApiKey, downloadProgress, cancellationToken)
                    .ConfigureAwait(false);
                demPath = demFile.Path;
                // A cache hit moves progress straight to the end of the download band.
                if (demFile.FromCache)
                {
                    Report(progress, PipelineStage.Downloading, 0.40, fh.gu.eZ());
                }
            }

            // 3. Чтение DEM
            Report(progress, PipelineStage.Reading, 0.42, fh.gu.ez());
            // The token only stops the read from starting; the read itself receives no token.
            var sourceGrid = await Task.Run(() => GeoTiffReader.Read(demPath), cancellationToken).ConfigureAwait(false);
            warnings.AddRange(sourceGrid.Warnings);

            if (sourceGrid.Statistics.ValidCount == 0)
            {
                throw new TopoValidationException(fh.gu.FA());
            }

            // 4. Сравнение задачи с территорией растра
            GeoBounds taskBounds = request.Area ?? ExtentOf(sourceGrid);

            var boundsErrors = taskBounds.GetValidationErrors();
            if (boundsErrors.Count > 0)
            {
                throw new TopoValidationException(string.Join(fh.gu.BH(), boundsErrors));
            }

            warnings.AddRange(taskBounds.GetWarnings());

            // The zone chosen here is reused for the area check, the UTM envelope and the polygon
            // projection, so all of them share one projection.
            var zone = request.ForcedZone ?? taskBounds.DefaultUtmZone;
            CheckArea(request, taskBounds, zone);

            // 5. Выбор параметров пространственного разрешения и объема данных
            double sourceResolution = request.UsesLocalFile || request.Source == null
                ? ResolutionMetersOf(sourceGrid)
                : request.Source.ResolutionMeters;
            double cellSize = request.CellSize ?? DefaultCellSize(sourceResolution);
            // A cell smaller than half the source resolution still runs but adds a warning; for a
            // 30 m source, any cell under 15 m triggers it.
            if (cellSize < sourceResolution * 0.5)
            {
                warnings.Add(string.Format(Culture, fh.gu.Fa(), cellSize, sourceResolution));
            }

            var envelope = taskBounds.GetUtmEnvelope(zone);
            var estimate = GridEstimator.Estimate(envelope, cellSize);
            if (estimate.PointCount > HardMaxPoints)
            {
                var suggested = GridEstimator.SuggestCellSize(envelope, HardMaxPoints, cellSize);
                throw new TopoValidationException(string.Format(Culture, fh.gu.FB(),
                    cellSize, estimate.PointCount, HardMaxPoints, suggested, sourceResolution));
            }

            if (estimate.Exceeds(request.MaxPoints))
            {
                var suggested = GridEstimator.SuggestCellSize(envelope, request.MaxPoints, cellSize);
                warnings.Add(string.Format(Culture, fh.gu.Fb(),
                    estimate.PointCount, request.MaxPoints, suggested));
            }

            // 6. Растеризация (узлы сетки рассчитываются по узлам DEM)
            Report(progress, PipelineStage.Resampling, 0.50, string.Format(Culture, fh.gu.FC(), zone, estimate.PointCount));
            ResampleResult resampleResult;
            try
            {
                // ArgumentExceptions from the resampler, and below from contour generation, are
                // rewrapped so callers see every input problem as TopoValidationException.
                resampleResult = await Task.Run(
                    () => GridResampler.Resample(sourceGrid, envelope, cellSize, cancellationToken),
                    cancellationToken).ConfigureAwait(false);
            }
            catch (ArgumentException ex)
            {
                throw new TopoValidationException(ex.Message, ex);
            }

            var utmGrid = resampleResult.Grid;

            if (utmGrid.Statistics.ValidCount == 0)
            {
                throw new TopoValidationException(fh.gu.bz());
            }

            if (request.Area != null && !Contains(resampleResult.Layout, envelope))
            {
                warnings.Add(fh.gu.Fc());
            }

            if (resampleResult.NodesOutsideSource > 0)
            {
                warnings.Add(string.Format(Culture, fh.gu.FD(), resampleResult.NodesOutsideSource));
            }

            // 7. Очертание поверх рассчитанного растра
            List<Point2D> polygonUtm = null;
            if (request.Polygon != null)
            {
                // Masking keeps nodes up to 1.5 cells outside the ring, which is 15 m for a 10 m
                // cell. Contours are generated on this wider grid and then clipped to the exact
                // ring.
                polygonUtm = request.Polygon.ToUtm(zone);
                utmGrid = ClipToPolygon(utmGrid, polygonUtm, cellSize * 1.5);
                if (utmGrid.Statistics.ValidCount == 0)
                {
                    throw new TopoValidationException(fh.gu.Fd());
                }
            }

            // 8. Горизонтали
            var contours = new List<ContourLine>();
            if (request.GenerateContours)
            {
                Report(progress, PipelineStage.Contouring, 0.80, fh.gu.FE());
                try
                {
                    contours = await Task.Run(
                        () => ContourGenerator.Generate(utmGrid, request.Contours, cancellationToken),
                        cancellationToken).ConfigureAwait(false);

                    if (polygonUtm != null)
                    {
                        contours = ContourClipper.Clip(contours, polygonUtm);
                    }
                }
                catch (ArgumentException ex)
                {
                    throw new TopoValidationException(ex.Message, ex);
                }
            }

            // Local-file runs report no source, which also skips the SRTM warning below.
            var source = request.UsesLocalFile ? null : request.Source;
            if (source != null && source.Code.StartsWith("SRTM", StringComparison.OrdinalIgnoreCase))
            {
                warnings.Add(source.Name + fh.gu.Fe());
            }

            // With a polygon, PointCount is the number of points ToposolidPoints builds for it
            // rather than the number of valid grid nodes. LevelCount is the number of distinct
            // contour elevations.
            var statistics = new TopoStatistics
            {
                MinElevation = utmGrid.Statistics.Minimum,
                MaxElevation = utmGrid.Statistics.Maximum,
                PointCount = polygonUtm == null
                    ? utmGrid.Statistics.ValidCount
                    : ToposolidPoints.Build(utmGrid, polygonUtm).Count,
                Columns = utmGrid.Columns,
                Rows = utmGrid.Rows,
                CellSize = cellSize,
                ContourCount = contours.Count,
                MasterContourCount = contours.Count(c => c.IsMaster),
                LevelCount = contours.Select(c => c.Elevation).Distinct().Count()
            };

            Report(progress, PipelineStage.Done, 1.0, fh.gu.FF());

            return new TopoResult
            {
                Area = taskBounds,
                Zone = zone,
                Source = source,
                DemFile = demFile,
                SourceFilePath = demPath,
                SourceGrid = sourceGrid,
                UtmGrid = utmGrid,
                Layout = resampleResult.Layout,
                Polygon = request.Polygon,
                PolygonUtm = polygonUtm,
                Contours = contours,
                ContourOptions = request.Contours,
                Statistics = statistics,
                Warnings = warnings
            };
        }

        /// <summary>
        /// When a polygon exists, its own area is compared rather than its bounding box. The signed
        /// area is in square metres of the zone and is divided by 10 000 for hectares, so 500 000
        /// m² against a 50 ha limit passes; the 1e-9 slack stops areas exactly at the limit from
        /// failing on rounding. Area is null here only for a raster-extent task, which gets its own
        /// message.
        /// </summary>
        private static void CheckArea(TopoRequest request, GeoBounds taskBounds, UtmZone zone)
        {
            if (!request.MaxAreaHectares.HasValue)
            {
                return;
            }

            var hectares = request.Polygon != null
                ? Math.Abs(PolygonMath.SignedArea(request.Polygon.ToUtm(zone))) / 10000.0
                : taskBounds.GetMetrics(zone).AreaHectares;
            if (hectares <= request.MaxAreaHectares.Value + 1e-9)
            {
                return;
            }

            throw new TopoValidationException(request.Area == null
                ? string.Format(Culture, fh.gu.ab(), request.MaxAreaHectares.Value, hectares)
                : string.Format(Culture, fh.gu.aB(), request.MaxAreaHectares.Value, hectares));
        }

        /// <summary>
        /// Rejects areas the source does not reach at all and warns on partial coverage. It then
        /// rejects areas larger than the source's MaxAreaKm2, using square metres divided by 1e6.
        /// </summary>
        private static void CheckCoverage(TopoRequest request, List<string> warnings)
        {
            var source = request.Source;
            var status = source.CheckCoverage(request.Area);

            if (status == CoverageStatus.Outside)
            {
                throw new TopoValidationException(fh.gu.aC() + source.Name + fh.gu.ac());
            }

            if (status == CoverageStatus.Partial)
            {
                warnings.Add(fh.gu.aD() + source.Name + fh.gu.ad());
            }

            var areaKm2 = request.Area.GetMetrics().AreaSquareMeters / 1e6;
            if (areaKm2 > source.MaxAreaKm2)
            {
                throw new TopoValidationException(string.Format(Culture, fh.gu.aE(),
                    areaKm2, source.Code, source.MaxAreaKm2));
            }
        }

        /// <summary>
        /// Works on a copy of the values, so the input grid is left unchanged. Each node is tested
        /// at its cell centre: NaN nodes stay NaN, nodes inside the ring are kept, and nodes
        /// outside are kept only within band of the boundary. The result keeps the input's size,
        /// CRS, origin, cell size and vertical CRS.
        /// </summary>
        internal static ElevationGrid ClipToPolygon(ElevationGrid grid, IReadOnlyList<Point2D> ring, double band)
        {
            var raw = (float[])grid.RawValues.Clone();

            for (var row = 0; row < grid.Rows; row++)
            {
                var y = grid.CellCenterY(row);
                for (var col = 0; col < grid.Columns; col++)
                {
                    var index = (long)row * grid.Columns + col;
                    if (float.IsNaN(raw[index]))
                    {
                        continue;
                    }

                    var x = grid.CellCenterX(col);
                    if (PolygonMath.Contains(ring, x, y))
                    {
                        continue;
                    }

                    // В буферной полосе оставляем данные — горизонтали чуть выходят за границу
                    if (PolygonMath.DistanceToBoundary(ring, x, y) > band)
                    {
                        raw[index] = float.NaN;
                    }
                }
            }

            return new ElevationGrid(grid.Columns, grid.Rows, raw, grid.Crs,
                grid.OriginX, grid.OriginY, grid.CellWidth, grid.CellHeight)
            {
                VerticalCrsEpsg = grid.VerticalCrsEpsg
            };
        }

        /// <summary>
        /// Rows run north to south here, so the first northing must reach the envelope's maximum
        /// and the last its minimum. Each side may fall short by at most 1e-6.
        /// </summary>
        private static bool Contains(UtmGridLayout layout, UtmEnvelope envelope)
        {
            const double tolerance = 1e-6;
            return layout.FirstEasting <= envelope.MinEasting + tolerance
                && layout.LastEasting >= envelope.MaxEasting - tolerance
                && layout.LastNorthing <= envelope.MinNorthing + tolerance
                && layout.FirstNorthing >= envelope.MaxNorthing - tolerance;
        }

        /// <summary>
        /// A geographic raster gives its bounds directly. For a UTM raster the four corners are
        /// projected, and each side takes the inner value of its two corners, such as the larger
        /// latitude of the two southern corners. The box therefore lies within the projected
        /// corners on every side.
        /// </summary>
        public static GeoBounds ExtentOf(ElevationGrid grid)
        {
            if (grid.Crs.Kind == RasterCrsKind.Geographic)
            {
                return new GeoBounds(grid.South, grid.West, grid.North, grid.East);
            }

            var zone = grid.Crs.Zone.Value;
            var corners = new[]
            {
                CoordinateTransformer.ToGeographic(new UtmPoint(grid.West, grid.South, zone)),
                CoordinateTransformer.ToGeographic(new UtmPoint(grid.East, grid.South, zone)),
                CoordinateTransformer.ToGeographic(new UtmPoint(grid.West, grid.North, zone)),
                CoordinateTransformer.ToGeographic(new UtmPoint(grid.East, grid.North, zone))
            };

            double south = Math.Max(corners[0].Latitude, corners[1].Latitude);
            double north = Math.Min(corners[2].Latitude, corners[3].Latitude);
            double west = Math.Max(corners[0].Longitude, corners[2].Longitude);
            double east = Math.Min(corners[1].Longitude, corners[3].Longitude);
            return new GeoBounds(south, west, north, east);
        }

        /// <summary>
        /// For geographic cells, degrees are turned into metres at the mean latitude, using 111 320
        /// m per degree of longitude scaled by cos(latitude) and 110 574 m per degree of latitude.
        /// A one-arc-second cell at 60° gives about 15.5 m east and 30.7 m north, so 15.5 is
        /// returned. UTM cells return their smaller side.
        /// </summary>
        public static double ResolutionMetersOf(ElevationGrid grid)
        {
            if (grid.Crs.Kind == RasterCrsKind.Utm)
            {
                return Math.Min(grid.CellWidth, grid.CellHeight);
            }

            var latRad = (grid.North + grid.South) / 2 * Math.PI / 180.0;
            double eastMeters = grid.CellWidth * 111320.0 * Math.Cos(latRad);
            double northMeters = grid.CellHeight * 110574.0;
            return Math.Min(eastMeters, northMeters);
        }

        /// <summary>
        /// Resolutions of 1 m or more round to whole metres, so 15.46 gives 15, and Math.Round's
        /// default to-even rule turns 2.5 into 2. Finer resolutions round to centimetres with a
        /// floor of 0.01, so 0.004 gives 0.01.
        /// </summary>
        public static double DefaultCellSize(double demResolution)
        {
            if (demResolution >= 1.0)
            {
                return Math.Round(demResolution);
            }

            return Math.Max(0.01, Math.Round(demResolution, 2));
        }

        private static void Report(IProgress<PipelineProgress> progress, PipelineStage stage, double fraction, string message)
        {
            if (progress != null)
            {
                progress.Report(new PipelineProgress(stage, fraction, message));
            }
        }

        /// <summary>
        /// Without a positive total, progress stays at 0.05. Otherwise the received-to-total ratio
        /// is capped at 1 and mapped into 0.05–0.40, so 5 MB of 10 MB reports 0.225. The message
        /// carries the source code and the kilobytes received.
        /// </summary>
        private sealed class ProgressRelay : IProgress<TopoMap.Core.Dem.DownloadProgress>
        {
            private readonly IProgress<PipelineProgress> target;
            private readonly string code;

            public ProgressRelay(IProgress<PipelineProgress> target, string code)
            {
                this.target = target;
                this.code = code;
            }

            public void Report(TopoMap.Core.Dem.DownloadProgress value)
            {
                double fraction;
                if (!value.TotalBytes.HasValue || value.TotalBytes.Value <= 0)
                {
                    fraction = 0.05;
                }
                else
                {
                    fraction = 0.05 + 0.35 * Math.Min(1.0, (double)value.BytesReceived / value.TotalBytes.Value);
                }

                target.Report(new PipelineProgress(PipelineStage.Downloading, fraction,
                    string.Format(Culture, fh.gu.ew(), code, value.BytesReceived / 1024.0)));
            }
        }
    }
}
