using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Context
{
    /// <summary>
    /// A named line of way (a road, a pedestrianised street or a walkway). Only these influence the generalisation of the
    /// topomap — everything that is a way but not on this list (roundabout rims, paths, service roads, steps, tracks, ...)
    /// is merely permeable terrain the caves flow through.
    /// </summary>
    public sealed class RoadLine
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Highway { get; set; }
        public RoadKind Kind { get; set; }
        public IReadOnlyList<GeoPoint> Points { get; set; }
        /// <summary>A way mapped as an area (a plaza or a pedestrian square).</summary>
        public bool IsArea { get; set; }
        /// <summary>A closed way that is not an area (a ring road or a closed service loop).</summary>
        public bool IsLoop { get; set; }
        /// <summary>The road's width in metres — its deck, its footways excluded.</summary>
        public double Width { get; set; }
        public WidthSource WidthSource { get; set; }
        /// <summary>A carriageway worth estimating footways for when the data carries none.</summary>
        public bool EstimateSidewalks { get; set; }
    }

    /// <summary>
    /// Decides, per way, what the generalisation should know about it.
    /// </summary>
    public static class RoadRules
    {
        /// <summary>A lane, in metres.</summary>
        public const double LaneWidth = 3.25;
        /// <summary>A footway the width of which is not mapped.</summary>
        public const double DefaultSidewalkWidth = 2.0;

        /// <summary>
        /// The generalisation vocabulary of a carriageway: its typical width in metres, and whether it earns footways of
        /// its own when the data carries none.
        /// </summary>
        private static readonly Dictionary<string, (double Width, bool Sidewalks)> RoadTypes = new Dictionary<string, (double, bool)>
        {
            ["motorway"] = (14.0, false), ["motorway_link"] = (6.0, false), ["trunk"] = (12.0, true), ["trunk_link"] = (6.0, false),
            ["primary"] = (10.5, true), ["primary_link"] = (6.0, true), ["secondary"] = (9.0, true), ["secondary_link"] = (6.0, true),
            ["tertiary"] = (7.5, true), ["tertiary_link"] = (6.0, true), ["unclassified"] = (6.0, true), ["residential"] = (6.5, true),
            ["living_street"] = (6.0, true), ["service"] = (5.0, false), ["junction"] = (4.0, false), ["pedestrian"] = (3.0, false),
            ["busway"] = (7.0, false),
        };

        public static RoadLine Classify(string id, IDictionary<string, string> tags, IReadOnlyList<GeoPoint> points)
        {
            if (tags == null || points == null || points.Count < 2
                || !tags.TryGetValue("highway", out string highway))
            {
                return null;
            }

            // The way is on the street where it is, but it is not a line of the topomap: no deck, no footways, and it
            // must stay permeable.
            if (Has(tags, "boundary") || Has(tags, "natural") || Has(tags, "building") || Has(tags, "disused", "yes")
                || (tags.TryGetValue("level", out string levelTag) && int.TryParse(levelTag, NumberStyles.Integer, CultureInfo.InvariantCulture, out int level)
                    && level < 0))
            {
                return null;
            }

            // OSM repeats the first node at the end of a closed way. Strip that for the vertices; remember the closure.
            bool closed = points.Count >= 4 && Same(points[0], points[points.Count - 1]);
            var vertices = closed ? points.Take(points.Count - 1).ToList() : points.ToList();
            bool area = closed && Has(tags, "area", "yes");

            var line = new RoadLine
            {
                Id = id,
                Name = tags.TryGetValue("name", out string name) ? name : null,
                Highway = highway,
                Points = vertices,
                IsArea = area,
                IsLoop = closed && !area,
            };

            // A pedestrian way is a walkway, not a carriageway, when tagged pedestrian=foot or mapped as an area.
            bool walkway = highway == "footway" || highway == "pedestrian" && (Has(tags, "pedestrian", "foot") || area);
            if (!walkway && RoadTypes.TryGetValue(highway, out var type))
            {
                // Junction rims, such as roundabouts, are left out of the road lines whatever their highway type.
                if (Has(tags, "junction", "roundabout") || Has(tags, "junction", "circular")
                    || Has(tags, "junction", "traffic_circle") || Has(tags, "junction:type", "intersection")
                    || Has(tags, "junction:type", "no"))
                {
                    return null;
                }

                // A closed area of a carriageway type is dropped here, before it could become a
                // carriageway; a pedestrian plaza goes to the walkway branch below instead.
                if (area)
                {
                    return null;
                }

                line.Kind = RoadKind.Carriageway;
                (line.Width, line.WidthSource) = Width(tags, type.Width);
                // Footways are estimated only for types that earn them, when the data does not
                // already carry sidewalks (any sidewalk value but no), and when walking is not forbidden.
                line.EstimateSidewalks = type.Sidewalks && !Has(tags, "sidewalk") && !WalkwayForbidden(tags);
                return line;
            }

            // A plain pedestrian street was taken above as a carriageway, since "pedestrian" is in
            // the road types.
            if (walkway)
            {
                line.Kind = RoadKind.Walkway;
                (line.Width, line.WidthSource) = Width(tags, highway == "footway" ? DefaultSidewalkWidth : 5.0);
                return line;
            }

            return null;
        }

        /// <summary>The width of a way: its width tag, else its lane count, else its type's typical width.</summary>
        private static (double Width, WidthSource Source) Width(IDictionary<string, string> tags, double fallback)
        {
            // A width tag counts only between 1.5 and 80 m; anything outside that range, or
            // unparsable, falls through to the lane count.
            if (tags.TryGetValue("width", out string width) && BuildingHeights.TryHeight(width, out double metres) && metres >= 1.5 && metres <= 80.0)
            {
                return (metres, WidthSource.Tagged);
            }

            // A lane count of 1 to 12 gives lanes × 3.25 m, but never less than 60% of the typical
            // width: two lanes of a primary (10.5 m) give max(6.3, 6.5) = 6.5 m, one lane gives
            // max(6.3, 3.25) = 6.3 m.
            if (tags.TryGetValue("lanes", out string lanes) && int.TryParse(lanes, NumberStyles.Integer, CultureInfo.InvariantCulture, out int count) && count >= 1 && count <= 12)
            {
                return (System.Math.Max(fallback * 0.6, count * LaneWidth), WidthSource.Lanes);
            }

            return (fallback, WidthSource.Estimated);
        }

        /// <summary>A way you may not walk along: walking or access forbidden, or walkers sent to a side path.</summary>
        private static bool WalkwayForbidden(IDictionary<string, string> tags)
        {
            foreach (string key in new[] { "foot", "access" })
            {
                // The first of foot and access that is tagged decides: no, private or use_sidepath
                // forbids walking, so foot=yes allows it whatever access says.
                if (tags.TryGetValue(key, out string value))
                {
                    return value == "no" || value == "private" || value == "use_sidepath";
                }
            }

            return false;
        }

        private static bool Has(IDictionary<string, string> tags, string key)
        {
            // An empty value or "no" counts as absent, so building=no does not exclude a way.
            return tags.TryGetValue(key, out string value) && !string.IsNullOrEmpty(value) && value != "no";
        }

        private static bool Has(IDictionary<string, string> tags, string key, string value)
        {
            return tags.TryGetValue(key, out string current) && current == value;
        }

        private static bool Same(GeoPoint a, GeoPoint b)
        {
            // Points within 1e-9 degrees on both axes count as the same node.
            return System.Math.Abs(a.Latitude - b.Latitude) < 1e-9 && System.Math.Abs(a.Longitude - b.Longitude) < 1e-9;
        }
    }
}
