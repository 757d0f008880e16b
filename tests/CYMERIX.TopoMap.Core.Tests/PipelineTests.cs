/*
 * Builds a synthetic conical DEM as a geographic GeoTIFF and runs it through TopoPipeline with no
 * repository, taking the DEM from the local file path. The test then checks the UTM zone chosen,
 * the elevation range, the exact set of 10 m contour levels, the master flags and the counts in
 * TopoStatistics. WriteCone and TempFolder are also used by the other test classes to make input
 * files and scratch folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Pipeline;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// A cone peaking at 505 m in the middle of an 80 x 80 grid of 0.001° cells, falling
        /// 3000 m per degree of distance, written as a GeoTIFF.
        /// </summary>
        internal static string WriteCone(string folder, double west = -3.74, double north = 40.44)
        {
            const int size = 80;
            const double cell = 0.001;
            var values = new float[size * size];
            for (int row = 0; row < size; row++)
                for (int col = 0; col < size; col++)
                {
                    // dx and dy are distances in degrees from the grid centre to the cell centre.
                    // For column 0 this is (0.5 - 40) * 0.001 = -0.0395°.
                    double dx = (col + 0.5 - size / 2.0) * cell;
                    double dy = (row + 0.5 - size / 2.0) * cell;
                    // Centre cells lie about 0.0007° out and get about 503 m. A corner cell lies
                    // 0.0395·√2 ≈ 0.0559° out and gets about 337 m.
                    values[row * size + col] = (float)(505 - 3000 * Math.Sqrt(dx * dx + dy * dy));
                }
            var grid = new ElevationGrid(size, size, values, RasterCrs.Wgs84Geographic, west, north, cell, cell);
            string path = Path.Combine(folder, "cone.tif");
            GeoTiffWriter.Write(grid, path);
            return path;
        }

        internal static string TempFolder()
        {
            // A new GUID-named folder under the temp path keeps runs from sharing files. Nothing
            // here deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "topomap-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public async Task LocalGeoTiffRunsThroughThePipelineIntoContoursAndStatistics()
        {
            string path = WriteCone(TempFolder());
            var request = new TopoRequest
            {
                LocalFilePath = path,
                Contours = new ContourOptions { Interval = 10, MasterEvery = 5 },
            };

            // The pipeline is built without a repository, and the local file path is enough for
            // it.
            TopoResult result = await new TopoPipeline(null).RunAsync(request);

            TopoStatistics stats = result.Statistics;
            // West -3.74° falls in UTM zone 30, which spans 6° W to 0°, and north 40.44° is in the
            // northern hemisphere.
            Assert.Equal(30, result.Zone.Number);
            Assert.False(result.Zone.IsSouth);
            // Resampling interpolates between the written cells, so the range stays inside theirs.
            Assert.InRange(stats.MaxElevation, 490, 505);
            // The lower bound is the corner height of the full 80-cell extent: 505 - 3000·√2·0.04
            // ≈ 335 m.
            Assert.InRange(stats.MinElevation, 505 - 3000 * Math.Sqrt(2) * 0.04, 400);
            // first and last are the multiples of the 10 m interval inside the range. A minimum of
            // 342 and a maximum of 498 would give levels 350 through 490.
            long first = (long)Math.Ceiling(stats.MinElevation / 10), last = (long)Math.Floor(stats.MaxElevation / 10);
            double[] levels = result.Contours.Select(c => c.Elevation).Distinct().OrderBy(e => e).ToArray();
            Assert.Equal(Enumerable.Range((int)first, (int)(last - first + 1)).Select(i => i * 10.0), levels);
            Assert.Equal(levels.Length, stats.LevelCount);
            Assert.Equal(result.Contours.Count, stats.ContourCount);
            // With MasterEvery 5 at a 10 m interval, each level divisible by 50 m is a master.
            Assert.Equal(result.Contours.Count(c => c.Elevation % 50 == 0), stats.MasterContourCount);
            Assert.All(result.Contours, c => Assert.Equal(c.Elevation % 50 == 0, c.IsMaster));
            // Every level above the grid's edge (385 m) is one closed ring around the peak.
            foreach (double level in levels.Where(l => l >= 390))
                Assert.True(Assert.Single(result.Contours, c => c.Elevation == level).IsClosed);
            // Every grid node counts as one point.
            Assert.Equal(stats.Columns * stats.Rows, stats.PointCount);
        }
    }
}
