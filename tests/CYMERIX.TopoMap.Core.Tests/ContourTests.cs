using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Pipeline;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class ContourTests
    {
        /// <summary>A UTM cone of 41 x 41 cells of 10 m, 205 m at its centre node, falling 0.5 m per metre.</summary>
        internal static ElevationGrid UtmCone(out Point2D centre)
        {
            const int size = 41;
            var zone = new UtmZone(30, false);
            var values = new float[size * size];
            var grid = new ElevationGrid(size, size, values, RasterCrs.Utm(zone), 400000, 4500000, 10, 10);
            centre = new Point2D(grid.CellCenterX(20), grid.CellCenterY(20));
            for (int r = 0; r < size; r++)
                for (int c = 0; c < size; c++)
                    values[r * size + c] = (float)(205 - 0.5 * centre.DistanceTo(new Point2D(grid.CellCenterX(c), grid.CellCenterY(r))));
            return grid;
        }

        [Fact]
        public void GridContoursAreRingsAtTheirLevelWithMastersSmoothingSimplificationAndMinimumLength()
        {
            ElevationGrid grid = UtmCone(out Point2D centre);

            List<ContourLine> raw = ContourGenerator.Generate(grid, new ContourOptions { Interval = 10, MasterEvery = 5 });

            // Levels 110..200 lie inside the grid's inscribed circle (z = 105 at 200 m), so each is
            // one ring; lower levels are arcs across the corners.
            List<ContourLine> rings = raw.Where(c => c.Elevation > 105).ToList();
            Assert.Equal(Enumerable.Range(11, 10).Select(i => i * 10.0), rings.Select(c => c.Elevation));
            Assert.All(raw, c => Assert.Equal(c.Elevation > 105, c.IsClosed));
            Assert.All(raw, c => Assert.Equal(c.Elevation % 50 == 0, c.IsMaster));
            foreach (ContourLine line in rings)
            {
                double radius = (205 - line.Elevation) * 2;
                Assert.All(line.Points, p => Assert.InRange(centre.DistanceTo(p), radius - 1, radius + 0.01));
            }

            // Two Chaikin passes double a ring's points twice.
            var smooth = ContourGenerator.Generate(grid, new ContourOptions { Interval = 10, SmoothingIterations = 2 });
            Assert.Equal(rings.Select(c => c.Points.Count * 4), smooth.Where(c => c.IsClosed).Select(c => c.Points.Count));

            var simple = ContourGenerator.Generate(grid, new ContourOptions { Interval = 10, SimplifyTolerance = 2 }).Where(c => c.IsClosed).ToList();
            // Douglas-Peucker keeps fewer of the vertices, none dropped farther than 2 m from the result.
            Assert.True(simple.Sum(c => c.Points.Count) < rings.Sum(c => c.Points.Count));
            for (int i = 0; i < rings.Count; i++)
            {
                Assert.Empty(simple[i].Points.Except(rings[i].Points));
                Assert.All(rings[i].Points, p => Assert.True(PolygonMath.DistanceToBoundary(simple[i].Points, p.X, p.Y) <= 2 + 1e-9));
            }

            // A 2π·45 m minimum drops the rings of radius 30 m and 10 m (levels 190 and 200).
            double minLength = 2 * Math.PI * 45;
            var longOnly = ContourGenerator.Generate(grid, new ContourOptions { Interval = 10, MinLength = minLength });
            Assert.Equal(raw.Where(c => c.Length >= minLength && c.Elevation <= 180).Select(c => c.Elevation), longOnly.Select(c => c.Elevation));
        }

        [Fact]
        public async Task PipelineClipsContoursToTheAreaPolygon()
        {
            // A square 0.02° around the cone's peak (505 m, falling 3000 m per degree from the centre).
            double lat = 40.44 - 0.04, lon = -3.74 + 0.04, h = 0.02;
            var polygon = new GeoPolygon(new[]
            {
                new GeoPoint(lat - h, lon - h), new GeoPoint(lat - h, lon + h), new GeoPoint(lat + h, lon + h), new GeoPoint(lat + h, lon - h),
            });
            var request = new TopoRequest
            {
                LocalFilePath = PipelineTests.WriteCone(PipelineTests.TempFolder()),
                Polygon = polygon,
                Contours = new ContourOptions { Interval = 10, MasterEvery = 5 },
            };

            TopoResult result = await new TopoPipeline(null).RunAsync(request);

            var ring = result.PolygonUtm;
            Assert.All(result.Contours.SelectMany(c => c.Points),
                p => Assert.True(PolygonMath.Contains(ring, p.X, p.Y) || PolygonMath.DistanceToBoundary(ring, p.X, p.Y) < 1e-6));
            // Rings nearer the peak than the square's half-width (levels above 445 m) stay whole;
            // those the square's sides cut (440 m and 430 m; its corners are at 420.1 m) become open pieces.
            Assert.All(result.Contours, c => Assert.Equal(c.Elevation >= 450, c.IsClosed));
            Assert.Equal(Enumerable.Range(43, 8).Select(i => i * 10.0), result.Contours.Select(c => c.Elevation).Distinct().OrderBy(e => e));
            Assert.Equal(result.Contours.Count(c => c.Elevation % 50 == 0), result.Statistics.MasterContourCount);
        }

        [Fact]
        public void TinContoursFollowTheTriangles()
        {
            // A plane z = x over a 10 m square, split along its diagonal.
            Point3D a = new Point3D(0, 0, 0), b = new Point3D(10, 0, 10), c = new Point3D(10, 10, 10), d = new Point3D(0, 10, 0);
            var triangles = new[] { new TinTriangle(a, b, c), new TinTriangle(a, c, d) };

            List<ContourLine> lines = TinContourer.Generate(triangles, new ContourOptions { Interval = 4, MasterEvery = 2 });

            Assert.Equal(new[] { 4.0, 8.0 }, lines.Select(l => l.Elevation));
            Assert.Equal(new[] { false, true }, lines.Select(l => l.IsMaster));
            foreach (ContourLine line in lines)
            {
                Assert.False(line.IsClosed);
                Assert.All(line.Points, p => Assert.Equal(line.Elevation, p.X, 9));
                Assert.Equal(10, line.Length, 9);
            }
        }
    }
}
