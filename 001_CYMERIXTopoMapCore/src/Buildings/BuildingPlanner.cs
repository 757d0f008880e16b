using System;
using System.Collections.Generic;
using System.Linq;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Buildings;

/// <summary>
/// Prepares building footprints for the 3D model: projects the outlines into the map's UTM system,
/// keeps the buildings inside the area of interest and drapes each footprint over the terrain.
/// A footprint with no terrain under it is left out rather than guessed.
/// </summary>
public static class BuildingPlanner
{
    /// <summary>How far into the ground each prism sinks so it never floats over sloping terrain.</summary>
    public const double Embed = 0.3;
    /// <summary>Vertices closer together than this collapse into one (metres).</summary>
    public const double MinEdge = 0.05;
    /// <summary>Footprints below this area are building fragments or bad data (m²).</summary>
    public const double MinFootprintArea = 4.0;
    /// <summary>Cap on how many buildings go into the model, largest first.</summary>
    public const int MaxBuildings = 4000;

    /// <summary>
    /// Projects footprints into <paramref name="zone"/>, keeps those whose centre lies inside
    /// the area polygon and drapes them over the terrain. The whole footprint is kept or dropped
    /// by its centre.
    /// </summary>
    public static List<BuildingPrism> Prepare(IEnumerable<BuildingFootprint> footprints, UtmZone zone, IReadOnlyList<Point2D> area,
        ElevationGrid terrain, bool includeEstimated, double estimatedHeight, ICollection<string> warnings = null)
    {
        if (footprints == null) throw new ArgumentNullException(nameof(footprints));
        if (area == null || area.Count < 3) throw new ArgumentException("L’aire du modèle doit comporter au moins trois sommets.", nameof(area));

        var prisms = new List<BuildingPrism>();
        int skippedNoTerrain = 0;

        foreach (BuildingFootprint footprint in footprints)
        {
            // Estimated footprints are skipped before projection when they are not wanted.
            if (footprint.IsEstimated && !includeEstimated) continue;

            List<Point2D> outer = Thin(footprint.Outer.Select(p => ToZone(p, zone)));
            if (outer == null) continue;   // Degenerate after snapping.
            Point2D centre = Centroid(outer);
            if (!PolygonMath.Contains(area, centre.X, centre.Y)) continue;

            double groundAtCentre = ElevationAt(terrain, outer, centre);
            if (double.IsNaN(groundAtCentre)) { skippedNoTerrain++; continue; }

            // Only the estimated height is clamped to 2–600 m. A measured height is used as given.
            double height = footprint.IsEstimated
                ? Math.Max(BuildingHeights.MinHeight, Math.Min(BuildingHeights.MaxHeight, estimatedHeight))
                : footprint.Height;

            var prism = new BuildingPrism
            {
                Id = footprint.Id,
                Name = footprint.Name,
                Outer = Orient(outer, counterClockwise: true),
                Base = groundAtCentre - Embed,
                Top = groundAtCentre + height,
                Height = height,
                Source = footprint.Source,
                Levels = footprint.Levels,
                FootprintArea = Math.Abs(PolygonMath.SignedArea(outer)),
            };
            foreach (IReadOnlyList<GeoPoint> hole in footprint.Holes ?? new List<IReadOnlyList<GeoPoint>>())
            {
                List<Point2D> inner = Thin(hole.Select(p => ToZone(p, zone)));
                // A hole is kept only if every vertex lies inside the outer ring. A degenerate or
                // outlying hole is silently dropped.
                if (inner != null && inner.All(p => PolygonMath.Contains(outer, p.X, p.Y)))
                    prism.Holes.Add(Orient(inner, counterClockwise: false));
            }
            prisms.Add(prism);
        }

        if (skippedNoTerrain > 0 && warnings != null)
            warnings.Add(skippedNoTerrain + (skippedNoTerrain == 1
                ? " bâtiment écarté : aucun terrain sous son emprise (hors couverture du MNT)."
                : " bâtiments écartés : aucun terrain sous leur emprise (hors couverture du MNT)."));

        // Cap the count for performance — the largest footprints first.
        if (prisms.Count > MaxBuildings)
        {
            // The warning is added before trimming so it reports the full count.
            if (warnings != null)
                warnings.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Les {0} bâtiments du périmètre ont été limités aux {1} plus grands pour rester exploitable.",
                    prisms.Count, MaxBuildings));
            // OrderByDescending is stable, so footprints of equal area keep their input order.
            prisms = prisms.OrderByDescending(b => b.FootprintArea).Take(MaxBuildings).ToList();
        }
        return prisms;
    }

    // ---------------------------------------------------------------------------------------------
    internal static double ElevationAt(ElevationGrid grid, List<Point2D> footprint, Point2D centre)
    {
        // Without a grid every building ends up in the no-terrain count.
        if (grid == null) return double.NaN;
        var samples = new List<Point2D>(footprint);
        // Edge midpoints so a footprint that straddles the grid edge is not discarded wholesale.
        samples.AddRange(footprint.Select((p, i) =>
        {
            // The modulo pairs the last vertex with the first, so the closing edge also gets a
            // midpoint.
            Point2D q = footprint[(i + 1) % footprint.Count];
            return new Point2D((p.X + q.X) / 2.0, (p.Y + q.Y) / 2.0);
        }));
        double ground = double.PositiveInfinity;
        foreach (Point2D s in samples.Concat(new[] { centre }))
        {
            float v = GridResampler.Sample(grid, s.X, s.Y, out bool outside);
            // The lowest valid sample wins, so the prism sits on the lowest ground under its
            // outline, not on the ground at its centre.
            if (!outside && !float.IsNaN(v) && v < ground) ground = v;
        }
        // NaN means no sample fell inside the grid with a value.
        return double.IsPositiveInfinity(ground) ? double.NaN : ground;
    }

    /// <summary>Drops consecutive duplicates and the wrap-around duplicate; null when degenerate.</summary>
    internal static List<Point2D> Thin(IEnumerable<Point2D> points)
    {
        var list = new List<Point2D>();
        foreach (Point2D p in points)
        {
            // Points within MinEdge of the last kept point are dropped, so a run of
            // near-duplicates collapses onto its first point.
            if (list.Count > 0 && list[list.Count - 1].DistanceTo(p) < MinEdge) continue;
            list.Add(p);
        }
        // Closed rings repeat the first point at the end. Trimming it here keeps rings open, which
        // the modulo wrap in the later loops expects.
        while (list.Count > 1 && list[0].DistanceTo(list[list.Count - 1]) < MinEdge)
            list.RemoveAt(list.Count - 1);
        // Remove collinear vertices that only clutter the mesh.
        for (int i = 0; i < list.Count && list.Count >= 3;)
        {
            Point2D a = list[(i + list.Count - 1) % list.Count];
            Point2D b = list[i];
            Point2D c = list[(i + 1) % list.Count];
            double cross = Math.Abs((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X));
            // cross is twice the triangle area a-b-c. For a=(0,0), b=(5,0.001), c=(10,0):
            // cross=0.01 and the limit is 0.01*10=0.1, so b is removed.
            if (cross < 0.01 * Math.Max(MinEdge, a.DistanceTo(c))) list.RemoveAt(i);
            else i++;
        }
        // A ring is rejected if it has fewer than three points, covers under 4 m², or crosses
        // itself. Callers treat null as "leave this ring out".
        if (list.Count < 3 || Math.Abs(PolygonMath.SignedArea(list)) < MinFootprintArea ||
            PolygonMath.SelfIntersects(list)) return null;
        return list;
    }

    /// <summary>Orients the ring counter-clockwise or clockwise as requested.</summary>
    private static List<Point2D> Orient(List<Point2D> ring, bool counterClockwise)
    {
        bool isCcw = PolygonMath.SignedArea(ring) > 0;
        // Returns the same list instance when the orientation already matches, and a reversed copy
        // otherwise.
        if (isCcw == counterClockwise) return ring;
        var reversed = new List<Point2D>(ring);
        reversed.Reverse();
        return reversed;
    }

    /// <summary>Area-weighted centroid, falling back to the vertex average for degenerate rings.</summary>
    private static Point2D Centroid(List<Point2D> ring)
    {
        Point2D a = ring[0];
        double cross = 0, cx = 0, cy = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            // Coordinates are taken relative to ring[0] so products of large UTM values do not
            // lose precision.
            double x0 = ring[i].X - a.X, y0 = ring[i].Y - a.Y;
            double x1 = ring[(i + 1) % ring.Count].X - a.X, y1 = ring[(i + 1) % ring.Count].Y - a.Y;
            double c = x0 * y1 - x1 * y0;
            cross += c;
            cx += (x0 + x1) * c;
            cy += (y0 + y1) * c;
        }
        // A near-zero signed area would divide by about zero, so the vertex average is used
        // instead.
        if (Math.Abs(cross) < 1e-9) return new Point2D(ring.Average(p => p.X), ring.Average(p => p.Y));
        return new Point2D(a.X + cx / (3 * cross), a.Y + cy / (3 * cross));
    }

    private static Point2D ToZone(GeoPoint point, UtmZone zone)
    {
        UtmPoint u = CoordinateTransformer.ToUtm(point, zone);
        return new Point2D(u.Easting, u.Northing);
    }
}
