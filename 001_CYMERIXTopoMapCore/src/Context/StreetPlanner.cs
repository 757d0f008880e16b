/*
 * Turns road centrelines and mapped walkways into road and sidewalk areas in UTM metres, and cuts
 * existing areas to a perimeter. Build converts each road to UTM, moves it so the area's first
 * vertex is the origin, and grows it into a ribbon. It then fuses the ribbons, clips them to the
 * area and reads them back as regions with holes. ClipTo does the same cut for shapes already in
 * metres, optionally split into square tiles. Both end in ToStreets, which reads the Clipper
 * result tree into StreetRegion objects and shifts them back to absolute coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Context
{
    /// <summary>
    /// Estrae dalla viabilità le parti che finiscono dentro l'area, allargate a nastro della
    /// larghezza stradale, insieme ai marciapiedi opzionali. Tutto in metri UTM.
    /// </summary>
    public static class StreetPlanner
    {
        /// <summary>
        /// Decimal places kept by Clipper operations, so geometry is rounded to the millimetre.
        /// </summary>
        private const int Precision = 3;
        private const double EdgeTolerance = 0.1;
        /// <summary>
        /// Width by which the road area is grown before it is subtracted from the sidewalks.
        /// </summary>
        private const double SeatGap = 0.02;
        /// <summary>
        /// Inward offset in Sanitize; the outward offset that follows is 0.01 m.
        /// </summary>
        private const double ShrinkGap = 0.02;
        private const double JoinGap = 0.02;
        /// <summary>
        /// Simplification tolerance in metres, used on both road and walkway areas.
        /// </summary>
        private const double SimplifyTolerance = 0.1;
        /// <summary>
        /// Threshold in square metres, both for keeping a hole and for keeping a region.
        /// </summary>
        private const double MinArea = 1.0;

        public static StreetLayout Build(
            IEnumerable<RoadLine> roads, UtmZone zone, IReadOnlyList<Point2D> area,
            bool sidewalks, double sidewalkWidth)
        {
            if (roads == null) throw new ArgumentNullException(nameof(roads));
            if (area == null || area.Count < 3) throw new ArgumentException("Serve un'area da ritagliare.", nameof(area));

            // Every shape is shifted by this vertex, and the three-argument ToShape adds it back.
            var origin = area[0];
            var vehicle = new PathsD();
            var walk = new PathsD();
            var layout = new StreetLayout();
            // The width is clamped to 0.5–10 m, so 0 becomes 0.5 and 15 becomes 10.
            sidewalkWidth = Math.Max(0.5, Math.Min(10.0, sidewalkWidth));

            foreach (var r in roads)
            {
                var path = ToShape(r.Points.Select(p => ToMeters(p, zone)), origin);
                // Roads that give fewer than two points are skipped and not counted.
                if (path.Count < 2) continue;
                if (r.Kind == RoadKind.Carriageway)
                {
                    // The ribbon reaches half the width on each side, so a 7 m road gives a 3.5 m
                    // offset.
                    vehicle.AddRange(Ribbon(path, r.Width / 2.0, r.IsLoop));
                    layout.RoadCount++;
                    if (r.WidthSource != WidthSource.Estimated) layout.RoadsWithWidth++;
                    // The sidewalk ribbon also covers the carriageway; that part is removed later
                    // by subtracting the road area.
                    if (sidewalks && r.EstimateSidewalks)
                        walk.AddRange(Ribbon(path, r.Width / 2.0 + sidewalkWidth, r.IsLoop));
                }
                else if (sidewalks)
                {
                    // Passaggio mappato: se è un'area vale il suo perimetro, altrimenti il nastro
                    // della sua larghezza.
                    walk.AddRange(r.IsArea && path.Count >= 3 ? new PathsD { path } : Ribbon(path, r.Width / 2.0, r.IsLoop));
                    // Mapped walkways are only counted when sidewalks are requested.
                    layout.MappedWalkways++;
                }
            }

            var clip = new PathsD { ToShape(area, origin) };
            // The ribbons are fused, clipped to the area and simplified, then fused again so that
            // shapes touching after simplification merge.
            var roadPaths = MergeRibbons(Clipper.SimplifyPaths(Clipper.Intersect(MergeRibbons(vehicle), clip, FillRule.NonZero, Precision), SimplifyTolerance, true));
            layout.Roads = ToStreets(roadPaths, origin);
            if (sidewalks && walk.Count > 0)
            {
                // Il marciapiede non invade la sede: si toglie la sede allargata di 2 cm.
                var seat = Clipper.InflatePaths(roadPaths, SeatGap, JoinType.Miter, EndType.Polygon, 2.0, Precision);
                // After this subtraction the sidewalks stop 2 cm short of the road edge.
                var inner = Clipper.Difference(Clipper.SimplifyPaths(MergeRibbons(walk), SimplifyTolerance, true), seat, FillRule.NonZero, Precision);
                layout.Sidewalks = ToStreets(Clipper.Intersect(inner, clip, FillRule.NonZero, Precision), origin);
            }
            return layout;
        }

        /// <summary>Ritaglia anelli già in metri (x→est, y→nord) al perimetro, rientrato di inset.
        /// tile>0 suddivide il risultato su un reticolo di quel passo.</summary>
        public static List<StreetRegion> ClipTo(
            IEnumerable<StreetRegion> regions, IReadOnlyList<Point2D> ring,
            double inset = 0.05, double tile = 0, bool dropInvalid = true)
        {
            var regs = regions.ToList();
            // An empty input, or a ring with fewer than three points, returns an empty list.
            if (regs.Count == 0 || ring == null || ring.Count < 3) return new List<StreetRegion>();
            var origin = ring[0];
            var subs = new PathsD();
            foreach (var r in regs) { subs.Add(ToShape(r.Outer, origin)); subs.AddRange(r.Holes.Select(h => ToShape(h, origin))); }
            var clip = new PathsD { ToShape(ring, origin) };
            if (inset > 0) clip = Clipper.InflatePaths(clip, -inset, JoinType.Miter, EndType.Polygon, 2.0, Precision); // taglio franco al bordo
            // Outers and holes are added as separate paths, so EvenOdd is what leaves a hole lying
            // inside its outer empty.
            var inside = Clipper.Intersect(subs, clip, FillRule.EvenOdd, Precision);
            if (tile <= 0) return ToStreets(Sanitize(inside), origin, dropInvalid);
            var b = Clipper.GetBounds(inside);
            var outp = new List<StreetRegion>();
            // The grid is aligned to multiples of tile relative to the origin, so bounds starting
            // at x=3.2 with tile 10 give columns from 0, 10 and so on.
            for (var x = Math.Floor(b.left / tile) * tile; x < b.right; x += tile)
                for (var y = Math.Floor(b.top / tile) * tile; y < b.bottom; y += tile)
                {
                    var eps = 0.01;  // margine di 1 cm per lato
                    // Each square is shrunk by 1 cm per side, so pieces in neighbouring tiles are
                    // 2 cm apart.
                    var t = new PathsD { new PathD { new PointD(x + eps, y + eps), new PointD(x + tile - eps, y + eps),
                                                     new PointD(x + tile - eps, y + tile - eps), new PointD(x + eps, y + tile - eps) } };
                    outp.AddRange(ToStreets(Sanitize(Clipper.Intersect(inside, t, FillRule.NonZero, Precision)), origin, dropInvalid));
                }
            return outp;
        }

        /// <summary>Doppio inflate di segno opposto: toglie le schegge più sottili di 4 cm e arretra il bordo di 1 cm.</summary>
        private static PathsD Sanitize(PathsD d) =>
            Clipper.InflatePaths(Clipper.InflatePaths(d, -ShrinkGap, JoinType.Miter, EndType.Polygon, 2.0, Precision), 0.01, JoinType.Miter, EndType.Polygon, 2.0, Precision);

        /// <summary>Unisce i nastri sovrapposti in un'unica area.</summary>
        private static PathsD MergeRibbons(PathsD d) => Clipper.Union(d, new PathsD(), FillRule.NonZero, Precision);

        // Nastro attorno alla linea d'asse: l'offset lavora in interi al millimetro.
        private static PathsD Ribbon(PathD centerline, double half, bool loop)
        {
            // Paths are scaled to millimetres, so the arc tolerance of 100 lets round joins and
            // caps stray up to 0.1 m from a true arc.
            var co = new ClipperOffset(2.0, 100.0, false, false);
            var line = Clipper.ScalePaths64(new PathsD { centerline }, 1000.0);
            // A loop is offset as a closed line with no caps; an open line gets round caps that
            // reach half the width beyond each end.
            co.AddPaths(line, JoinType.Round, loop ? EndType.Joined : EndType.Round);
            var grown = new Paths64();
            co.Execute(half * 1000.0, grown);
            return Clipper.ScalePathsD(grown, 0.001);
        }

        /// <summary>Vero se l'anello non ha vertici doppi al millimetro né autointersezioni.</summary>
        public static bool IsSimple(IReadOnlyList<Point2D> ring)
        {
            // Vertices are compared after rounding to the millimetre, so two points 0.4 mm apart
            // count as a duplicate.
            var verts = new HashSet<(long, long)>();
            foreach (var v in ring)
                if (!verts.Add(((long)Math.Round(v.X * 1000), (long)Math.Round(v.Y * 1000)))) return false;
            return !PolygonMath.SelfIntersects(ring);
        }

        /// <summary>Motivo riepilogativo della planimetria scartata, per la semafora.</summary>
        public static string Why(StreetRegion r)
        {
            // The outer ring is checked before the holes, and the first problem found is the one
            // reported.
            foreach (var ring in new[] { r.Outer }.Concat(r.Holes))
            {
                var seen = new HashSet<(long, long)>();
                foreach (var v in ring)
                    if (!seen.Add(((long)Math.Round(v.X * 1000), (long)Math.Round(v.Y * 1000))))
                        return "vertice doppio a X=" + Math.Round(v.X, 2) + " m, Y=" + Math.Round(v.Y, 2) + " m sul anello di " + ring.Count;
                if (PolygonMath.SelfIntersects(ring)) return "anello di " + ring.Count + " punti si attraversa (cappio)";
            }
            // "clip" is returned when no ring has a duplicate vertex or a crossing.
            return "clip";
        }

        private static List<Point2D> ToShape(PathD d, Point2D origin, bool counterClockwise)
        {
            var pts = d.Select(p => new Point2D(p.x + origin.X, p.y + origin.Y)).ToList();
            // Orienta l'anello: area positiva per gli esterni, negativa per le buche.
            if (PolygonMath.SignedArea(pts) > 0 != counterClockwise) pts.Reverse();
            return pts;
        }

        private static PathD ToShape(IEnumerable<Point2D> pts, Point2D origin)
        {
            var path = new PathD();
            foreach (var p in pts) path.Add(new PointD(p.X - origin.X, p.Y - origin.Y));
            return path;
        }

        private static Point2D ToMeters(GeoPoint p, UtmZone zone)
        {
            var utm = CoordinateTransformer.ToUtm(p, zone);
            return new Point2D(utm.Easting, utm.Northing);
        }

        private static List<StreetRegion> ToStreets(PathsD shape, Point2D origin, bool dropFused = false)
        {
            var tree = new PolyTreeD();
            var clipper = new ClipperD(Precision);
            clipper.AddSubject(shape);
            // The union builds a tree that nests holes under their outers and islands under holes.
            clipper.Execute(ClipType.Union, FillRule.NonZero, tree);
            var streets = new List<StreetRegion>();
            ReadTree(tree, origin, streets);
            // Con dropFused si scartano le aree con un anello non semplice.
            if (dropFused) streets.RemoveAll(s => !IsSimple(s.Outer) || s.Holes.Any(h => !IsSimple(h)));
            return streets;
        }

        private static void ReadTree(PolyPathD node, Point2D origin, List<StreetRegion> streets)
        {
            for (var c = 0; c < node.Count; c++)
            {
                var child = node[c];
                // Example: an outer ring of 50 m² with holes of 10 m² and 0.5 m² keeps one hole
                // and gets a net area of 40 m².
                var area = Math.Abs(Clipper.Area(child.Polygon));
                var street = new StreetRegion { Outer = ToShape(child.Polygon, origin, true) };
                for (var h = 0; h < child.Count; h++)
                {
                    var hole = child[h];
                    var holeArea = Math.Abs(Clipper.Area(hole.Polygon));
                    if (holeArea >= MinArea)
                    {
                        street.Holes.Add(ToShape(hole.Polygon, origin, false));
                        area -= holeArea;
                    }
                    // Le buche sotto 1 m² non si sottraggono; le isole al loro interno si leggono comunque.
                    ReadTree(hole, origin, streets);
                }
                street.Area = area;
                // A region is kept only if its net area is at least 1 m² and its outer ring has at
                // least three points.
                if (area >= MinArea && street.Outer.Count >= 3) streets.Add(street);
            }
        }
    }
}
