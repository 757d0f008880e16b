/*
 * Checks how terrain point sets for a toposolid are built from an elevation grid. ToposolidSectors
 * splits the grid into blocks within a point budget, and ToposolidPoints clips grid nodes and a
 * densified outline to a polygon. The grid is a tilted plane in UTM zone 31N with one node set to
 * NaN. Every point produced can therefore be checked against Plane, and the no-data node must be
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Pipeline;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class TerrainPointTests
    {
        private const double X0 = 300000, Y0 = 4600000;

        /// <summary>
        /// Rises 0.1 m per metre east and 0.2 m per metre south of (X0, Y0). For example, (X0 + 10,
        /// Y0 - 10) gives 50 + 1 + 2 = 53.
        /// </summary>
        private static double Plane(double x, double y) => 50 + 0.1 * (x - X0) + 0.2 * (Y0 - y);

        /// <summary>19 x 19 nodes of 5 m on the plane above, with node (4, 6) left without data.</summary>
        private static ElevationGrid PlaneGrid()
        {
            var values = new float[19 * 19];
            // Heights are filled after the grid is made because CellCenterX and CellCenterY come
            // from it.
            var grid = new ElevationGrid(19, 19, values, RasterCrs.Utm(new UtmZone(31, false)), X0, Y0, 5, 5);
            for (int r = 0; r < 19; r++)
                for (int c = 0; c < 19; c++)
                    values[r * 19 + c] = (float)Plane(grid.CellCenterX(c), grid.CellCenterY(r));
            // The node at row 6, column 4 becomes the no-data node.
            values[6 * 19 + 4] = float.NaN;
            return grid;
        }

        private static void OnPlane(IEnumerable<Point3D> points) =>
            Assert.All(points, p => Assert.InRange(p.Z - Plane(p.X, p.Y), -1e-4, 1e-4));

        [Fact]
        public void SmallGridSplitsIntoFourSectorsSharingTheirBorderNodes()
        {
            ElevationGrid grid = PlaneGrid();
            // MaxPointsFor(grid, 1) yields a budget small enough here to force a 2 x 2 split.
            int budget = ToposolidSectors.MaxPointsFor(grid, 1);

            List<ToposolidSector> sectors = ToposolidSectors.Build(grid, null, budget);

            Assert.Equal(new[] { (0, 0), (1, 0), (0, 1), (1, 1) }, sectors.Select(s => (s.Column, s.Row)));
            foreach (ToposolidSector sector in sectors)
            {
                OnPlane(sector.Points);
                Assert.Equal(sector.Points.Min(p => p.X), sector.Ring.Min(p => p.X));
                Assert.Equal(sector.Points.Max(p => p.Y), sector.Ring.Max(p => p.Y));
            }
            // Every valid node is in some sector: four blocks of 10 x 10 that share node column and row 9.
            var nodes = sectors.SelectMany(s => s.Points).Select(p => (p.X, p.Y)).ToList();
            Assert.Equal(19 * 19 - 1, nodes.Distinct().Count());
            // The first block lacks the NaN node at column 4, row 6, so it has 99 points.
            Assert.Equal(new[] { 99, 100, 100, 100 }, sectors.Select(s => s.Points.Count));

            // A budget covering all 361 nodes keeps the grid as a single sector.
            Assert.Single(ToposolidSectors.Build(grid, null, 19 * 19));
        }

        [Fact]
        public void PolygonPointsAndSectorsCoverTheOutlineOnTheTerrain()
        {
            ElevationGrid grid = PlaneGrid();
            var square = new List<Point2D> { new Point2D(X0 + 12, Y0 - 72), new Point2D(X0 + 72, Y0 - 72), new Point2D(X0 + 72, Y0 - 12), new Point2D(X0 + 12, Y0 - 12) };

            List<Point3D> points = ToposolidPoints.Build(grid, square);

            OnPlane(points);
            Assert.All(points, p => Assert.InRange(p.X, X0 + 12, X0 + 72));
            Assert.All(points, p => Assert.InRange(p.Y, Y0 - 72, Y0 - 12));
            // Node centres at 2.5 + 5i fall inside for i = 2..13 (12 x 12, one without data), plus
            // the outline densified every 5 m: 12 points on each side.
            Assert.Equal(12 * 12 - 1 + 4 * 12, points.Count);

            // A budget of 100 points splits the polygon into four sectors. Their rings together
            // cover the 60 x 60 m square, 3600 m² to six decimals.
            List<ToposolidSector> sectors = ToposolidSectors.Build(grid, square, 100);
            Assert.Equal(4, sectors.Count);
            Assert.Equal(60 * 60, sectors.Sum(s => Math.Abs(PolygonMath.SignedArea(s.Ring))), 6);
            Assert.All(sectors, s => OnPlane(s.Points));
        }
    }
}
