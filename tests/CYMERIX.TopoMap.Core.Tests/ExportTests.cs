/*
 * Checks the two file exports: DxfWriter writes contours as polylines, and CsvWriter writes grid
 * nodes as easting, northing and elevation rows. Each test writes into a temp folder, reads the
 * file back as text and parses numbers with the invariant culture. This checks the formatting and
 * ordering as they land on disk.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Export;
using CYMERIX.TopoMap.Core.Geo;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class ExportTests
    {
        [Fact]
        public void DxfHoldsEachContourAsA3DPolylineOnItsLayer()
        {
            // The third contour has a single point and is expected to be left out, so only two
            // POLYLINE entities appear.
            var contours = new[]
            {
                new ContourLine(250, new[] { new Point2D(1, 2), new Point2D(3, 2), new Point2D(3, 4) }, true, true),
                new ContourLine(252.5, new[] { new Point2D(10.25, 20), new Point2D(11, 21.5) }, false, false),
                new ContourLine(255, new[] { new Point2D(0, 0) }, false, false),
            };
            string path = Path.Combine(PipelineTests.TempFolder(), "c.dxf");

            DxfWriter.Write(path, contours);

            string[] lines = File.ReadAllText(path).Split('\n');
            // DXF is a run of group-code and value line pairs; trimming the code removes its
            // padding.
            var pairs = Enumerable.Range(0, lines.Length / 2).Select(i => (Code: lines[2 * i].Trim(), Value: lines[2 * i + 1])).ToList();
            Assert.Equal(("0", "EOF"), pairs.Last());
            // Split the entities at each POLYLINE: its layer, closed flag and vertices.
            var polylines = new List<List<(string Code, string Value)>>();
            // Only pairs after the ENTITIES marker count. Each POLYLINE starts a new list that
            // gathers the pairs up to the next one, its VERTEX entries included.
            foreach (var pair in pairs.SkipWhile(p => p.Value != "ENTITIES"))
            {
                if (pair == ("0", "POLYLINE")) polylines.Add(new List<(string, string)>());
                else if (polylines.Count > 0) polylines.Last().Add(pair);
            }
            Assert.Equal(2, polylines.Count);
            for (int i = 0; i < 2; i++)
            {
                var entity = polylines[i];
                Assert.Equal(contours[i].IsMaster ? DxfWriter.MasterLayer : DxfWriter.MinorLayer, entity.First(p => p.Code == "8").Value);
                // Group 70 flags: 8 marks a 3D polyline, and adding 1 for closed gives 9.
                Assert.Equal(contours[i].IsClosed ? "9" : "8", entity.First(p => p.Code == "70").Value);
                // Skip(1) drops the POLYLINE header's own 10/20/30 values, leaving one per vertex.
                double[] Values(string code) => entity.Where(p => p.Code == code).Skip(1).Select(p => double.Parse(p.Value, CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(contours[i].Points.Select(p => p.X), Values("10"));
                Assert.Equal(contours[i].Points.Select(p => p.Y), Values("20"));
                // Every vertex carries the contour's elevation as its Z.
                Assert.All(Values("30"), z => Assert.Equal(contours[i].Elevation, z));
            }
        }

        [Fact]
        public void CsvHoldsEveryNodeWithDataAsEastingNorthingElevation()
        {
            var values = new[] { 1.5f, float.NaN, 3.25f, 4f, 5f, 6.125f };
            // 3 columns by 2 rows, with cells 2 m wide and 4 m tall, from origin 600000, 7000000
            // in zone 18 south.
            var grid = new ElevationGrid(3, 2, values, RasterCrs.Utm(new UtmZone(18, true)), 600000, 7000000, 2, 4);
            string path = Path.Combine(PipelineTests.TempFolder(), "g.csv");

            CsvWriter.Write(path, grid);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(CsvWriter.Header, lines[0]);
            var rows = lines.Skip(1).Select(l => l.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
            // Nodes sit half a cell in: column c at 600000 + 2c + 1 and row r at 7000000 - 4r - 2.
            // The NaN at row 0, column 1 (600003, 6999998) is skipped, leaving five rows.
            Assert.Equal(new[] { 600001.0, 600005, 600001, 600003, 600005 }, rows.Select(r => r[0]));
            Assert.Equal(new[] { 6999998.0, 6999998, 6999994, 6999994, 6999994 }, rows.Select(r => r[1]));
            Assert.Equal(values.Where(v => !float.IsNaN(v)).Select(v => (double)v), rows.Select(r => r[2]));
            // A grid in RasterCrs.Wgs84Geographic is expected to be rejected with
            // ArgumentException rather than written.
            Assert.Throws<System.ArgumentException>(() => CsvWriter.Write(path, new ElevationGrid(1, 1, new[] { 1f }, RasterCrs.Wgs84Geographic, 0, 1, 1, 1)));
        }
    }
}
