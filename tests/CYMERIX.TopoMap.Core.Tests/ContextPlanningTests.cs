/*
 * Checks how OpenStreetMap context is planned. BuildingHeights and BuildingPlanner turn tagged
 * footprints into prisms standing on an ElevationGrid, and RoadRules and StreetPlanner turn tagged
 * ways into road and sidewalk polygons. All geometry is laid out in metres from a fixed origin in
 * UTM zone 32 north and converted to WGS84 by Geo. The planners' projection back to UTM therefore
 * gives round areas, and clipping is tested against the 100 m square Area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class ContextPlanningTests
    {
        private static readonly UtmZone Zone = new UtmZone(32, false);
        /// <summary>
        /// Easting 500000 is the zone's central meridian; every test offset is measured from this
        /// origin.
        /// </summary>
        private const double X0 = 500000, Y0 = 5000000;

        /// <summary>Points given in metres east and north of (X0, Y0), as WGS84.</summary>
        private static List<GeoPoint> Geo(params double[] xy) => Enumerable.Range(0, xy.Length / 2)
            .Select(i => CoordinateTransformer.ToGeographic(new UtmPoint(X0 + xy[2 * i], Y0 + xy[2 * i + 1], Zone))).ToList();

        /// <summary>The 100 m square area east and north of (X0, Y0).</summary>
        private static readonly List<Point2D> Area = new List<Point2D>
            { new Point2D(X0, Y0), new Point2D(X0 + 100, Y0), new Point2D(X0 + 100, Y0 + 100), new Point2D(X0, Y0 + 100) };

        /// <summary>
        /// Builds a 10 x 8 m rectangle with its south-west corner at (x, y), listed
        /// counter-clockwise. Height, source and level count come from FromTags with the same 1.0
        /// argument that Prepare receives.
        /// </summary>
        private static BuildingFootprint Building(string id, double x, double y, Dictionary<string, string> tags)
        {
            var (height, source, levels) = BuildingHeights.FromTags(tags, 1.0);
            return new BuildingFootprint { Id = id, Outer = Geo(x, y, x + 10, y, x + 10, y + 8, x, y + 8), Height = height, Source = source, Levels = levels };
        }

        [Fact]
        public void BuildingsTakeTheirTaggedLevelOrEstimatedHeightAndSitOnTheTerrain()
        {
            // "outside" spans x 150 to 160, east of the 100 m square, so the planner should drop
            // it.
            var context = new OsmContext
            {
                Buildings = new[]
                {
                    Building("tagged", 10, 10, new Dictionary<string, string> { ["height"] = "30 ft", ["building:levels"] = "9" }),
                    Building("levels", 40, 10, new Dictionary<string, string> { ["building:levels"] = "4", ["building:levels:underground"] = "1" }),
                    Building("estimated", 10, 50, new Dictionary<string, string> { ["building"] = "yes" }),
                    Building("outside", 150, 10, new Dictionary<string, string> { ["height"] = "12" }),
                },
            };
            // Flat terrain at 120 m covering the area.
            var values = Enumerable.Repeat(120f, 30 * 30).ToArray();
            // The 30 x 30 cells of 5 m start 25 m west of the area's origin easting and span 150
            // m, so the terrain reaches past the square and lies under every building kept.
            var terrain = new ElevationGrid(30, 30, values, RasterCrs.Utm(Zone), X0 - 25, Y0 + 125, 5, 5);

            List<BuildingPrism> all = BuildingPlanner.Prepare(context.Buildings, Zone, Area, terrain, true, 1.0);
            // With the fifth argument false, the building whose height is only estimated drops out
            // and the tagged and level-based ones stay.
            List<BuildingPrism> measured = BuildingPlanner.Prepare(context.Buildings, Zone, Area, terrain, false, 1.0);

            Assert.Equal(new[] { "tagged", "levels", "estimated" }, all.Select(b => b.Id));
            Assert.Equal(new[] { "tagged", "levels" }, measured.Select(b => b.Id));
            // 30 ft is 9.144 m and wins over the 9 levels. 4 levels plus 1 underground at 3 m each
            // give 15 m.
            Assert.Equal(new[] { 30 * 0.3048, (4 + 1) * 3.0, 2.0 }, all.Select(b => b.Height)); // the estimate of 1 m is raised to 2 m
            Assert.Equal(new[] { HeightSource.Tagged, HeightSource.Levels, HeightSource.Estimated }, all.Select(b => b.Source));
            // Each base sinks Embed below the 120 m ground while each top stands a full height
            // above it.
            Assert.All(all, b => Assert.Equal(120 - BuildingPlanner.Embed, b.Base, 3));
            Assert.All(all, b => Assert.Equal(120 + b.Height, b.Top, 3));
            Assert.All(all, b => Assert.Equal(80, PolygonMath.SignedArea(b.Outer), 2)); // 10 x 8 m, counter-clockwise
        }

        [Fact]
        public void StreetsGetTheirClassOrLaneWidthAndEstimatedSidewalks()
        {
            // Each test road runs west to east from x -50 to 150 at the given y, crossing the
            // whole square.
            RoadLine Road(string id, double y, Dictionary<string, string> tags) =>
                RoadRules.Classify(id, tags, Geo(-50, y, 150, y));
            var context = new OsmContext
            {
                Roads = new[]
                {
                    Road("lanes", 20, new Dictionary<string, string> { ["highway"] = "primary", ["lanes"] = "3", ["sidewalk"] = "yes" }),
                    Road("class", 60, new Dictionary<string, string> { ["highway"] = "residential" }),
                },
            };
            // A roundabout gives null whether the junction tag sits with highway=junction or with
            // a normal class; so does a way on a negative level.
            Assert.Null(Road("roundabout", 0, new Dictionary<string, string> { ["highway"] = "junction", ["junction"] = "roundabout" }));
            Assert.Null(Road("roundabout", 0, new Dictionary<string, string> { ["highway"] = "primary", ["junction"] = "roundabout" }));
            Assert.Null(Road("underground", 0, new Dictionary<string, string> { ["highway"] = "residential", ["level"] = "-1" }));
            // A mapped sidewalk tag turns estimation off, as sidewalk=yes does for the lanes road
            // below.
            Assert.False(Road("mapped", 0, new Dictionary<string, string> { ["highway"] = "residential", ["sidewalk"] = "both" }).EstimateSidewalks);
            // An area-tagged pedestrian way becomes a 5 m walkway area, not a line.
            RoadLine plaza = RoadRules.Classify("plaza", new Dictionary<string, string> { ["highway"] = "pedestrian", ["area"] = "yes" }, Geo(0, 0, 10, 0, 10, 10, 0, 0));
            RoadLine footway = Road("footway", 0, new Dictionary<string, string> { ["highway"] = "footway" });
            Assert.Equal((RoadKind.Walkway, 5.0, true), (plaza.Kind, plaza.Width, plaza.IsArea));
            Assert.Equal((RoadKind.Walkway, RoadRules.DefaultSidewalkWidth), (footway.Kind, footway.Width));
            // Three lanes give 3 x LaneWidth, recorded as coming from lanes.
            Assert.Equal((3 * RoadRules.LaneWidth, WidthSource.Lanes), (context.Roads[0].Width, context.Roads[0].WidthSource));
            // A residential road with no width tags gets 6.5 m, recorded as estimated.
            Assert.Equal((6.5, WidthSource.Estimated), (context.Roads[1].Width, context.Roads[1].WidthSource));
            Assert.Equal(new[] { false, true }, context.Roads.Select(r => r.EstimateSidewalks));

            // The last argument, 2.0, matches the 2 m sidewalk strips checked below.
            StreetLayout layout = StreetPlanner.Build(context.Roads, Zone, Area, true, 2.0);

            // Each road crosses the 100 m square: a strip of its width, clipped to the square.
            Assert.Equal(2, layout.RoadCount);
            // Only the lanes road took its width from tags; the residential width was estimated.
            Assert.Equal(1, layout.RoadsWithWidth);
            // Each road crosses the full 100 m, so its clipped area is width x 100, e.g. 6.5 x 100
            // = 650 m². Ordering by lowest northing puts the road at y 20 before the one at y 60.
            Assert.Equal(new[] { 3 * RoadRules.LaneWidth * 100, 6.5 * 100 }, layout.Roads.OrderBy(r => r.Outer.Min(p => p.Y)).Select(r => Math.Round(r.Area)));
            // Only the residential street gets sidewalks: two 2 m strips, less the 2 cm gap kept from the road.
            Assert.Equal(2, layout.Sidewalks.Count);
            // (2.0 - 0.02) x 100 m = 198 m² per strip.
            Assert.All(layout.Sidewalks, s => Assert.Equal((2.0 - 0.02) * 100, s.Area, 0));
        }
    }
}
