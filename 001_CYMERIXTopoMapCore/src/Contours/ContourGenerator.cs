/*
 * Turns an elevation grid into contour lines. Generate checks the options against the grid's
 * elevation range, then MarchingSquares produces raw segments keyed by integer level index.
 * Assemble walks the levels in ascending order. For each level it stitches segments into paths
 * with ContourPathWeld, optionally smooths and then simplifies them, drops paths shorter than
 * MinLength, and wraps the rest as ContourLine. CountLevels predicts the level count with the same
 * LevelRange rule that Validate enforces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CYMERIX.TopoMap.Core.Dem;

namespace CYMERIX.TopoMap.Core.Contours
{
    public static class ContourGenerator
    {
        /// <summary>Number of interval levels the requested range spans; 0 on bad input.</summary>
        public static long CountLevels(GridStatistics statistics, double interval)
        {
            // The negated comparison also rejects a NaN interval, since any comparison with NaN is
            // false.
            if (statistics == null || statistics.ValidCount == 0 || !(interval > 0))
            {
                return 0;
            }

            long first, last;
            ContourOptions.LevelRange(statistics.Minimum, statistics.Maximum, interval, out first, out last);
            // Math.Max turns a range with no level in it (last below first) into 0 rather than a
            // negative count.
            return Math.Max(0, last - first + 1);
        }

        public static List<ContourLine> Generate(ElevationGrid grid, ContourOptions options, CancellationToken cancellationToken = default)
        {
            if (grid == null) { throw new ArgumentNullException(Strings.Get("err.grid")); }
            if (options == null) { throw new ArgumentNullException(Strings.Get("err.options")); }

            GridStatistics stats = grid.Statistics;
            // Validation runs before marching, so a request with too many levels fails before the
            // grid is scanned.
            Validate(options, stats.Minimum, stats.Maximum);
            Dictionary<long, List<ContourSegment>> edgesByLevel = MarchingSquares.MarchSegments(grid, options.Interval, cancellationToken);
            return Assemble(edgesByLevel, options, cancellationToken);
        }

        internal static void Validate(ContourOptions options, double zMin, double zMax)
        {
            IReadOnlyList<string> errors = options.Validate();
            if (errors.Count > 0)
            {
                throw new ArgumentException(string.Join(Strings.Get("err.orsep"), errors));
            }

            // With a NaN minimum or maximum no level count can be computed, so only the options'
            // own checks apply.
            if (double.IsNaN(zMin) || double.IsNaN(zMax))
            {
                return;
            }

            long first, last;
            ContourOptions.LevelRange(zMin, zMax, options.Interval, out first, out last);
            long count = Math.Max(0, last - first + 1);
            // The count uses the same last - first + 1 formula as CountLevels, so a caller can
            // check CountLevels against MaxLevels to predict this exception.
            if (count > options.MaxLevels)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    Strings.Get("err.levellimit"),
                    options.Interval, count, zMax - zMin, options.MaxLevels));
            }
        }

        internal static List<ContourLine> Assemble(
            Dictionary<long, List<ContourSegment>> edgesByLevel,
            ContourOptions options,
            CancellationToken cancellationToken
        )
        {
            var result = new List<ContourLine>();
            // Dictionary order is not defined, so the keys are sorted to make the output ascend by
            // elevation.
            foreach (long level in edgesByLevel.Keys.OrderBy(k => k))
            {
                // Cancellation is checked once per level, not per path.
                cancellationToken.ThrowIfCancellationRequested();
                double elevation = MarchingSquares.LevelValue(level, options.Interval);
                bool isMaster = options.IsMasterIndex(level);
                foreach (var raw in ContourPathWeld.Stitch(edgesByLevel[level]))
                {
                    List<Geo.Point2D> points = raw.Points;
                    // The order matters: smoothing adds points, simplification then thins them,
                    // and the length filter sees the final geometry.
                    if (options.SmoothingIterations > 0)
                    {
                        points = ContourSmoother.Chaikin(points, raw.Closed, options.SmoothingIterations);
                    }
                    if (options.SimplifyTolerance > 0)
                    {
                        points = ContourSimplifier.DouglasPeucker(points, raw.Closed, options.SimplifyTolerance);
                    }
                    if (options.MinLength > 0 && ContourLine.PathLength(points, raw.Closed) < options.MinLength)
                    {
                        continue;
                    }
                    result.Add(new ContourLine(elevation, points, raw.Closed, isMaster));
                }
            }

            return result;
        }

    }
}
