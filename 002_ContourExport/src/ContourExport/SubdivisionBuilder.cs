/*
 * Cuts road and sidewalk regions out of each terrain toposolid as subdivisions with their own
 * materials, and tallies the outcome in a ContourRequest. Generate walks the toposolids in step
 * with their site outlines and clips the layout regions to each outline. For each terrain it opens
 * one transaction, in which two SubdivisionJob instances, asphalt then concrete, create the
 * subdivisions. Each job first tries all its regions in one CreateSubDivision call; on failure it
 * halves the list recursively until single regions are isolated and recorded as failures. The
 * shared deletable set links the jobs to the failure gate, whose settings are reset when Generate
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Localization;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Placement;
using RevitException = Autodesk.Revit.Exceptions.ArgumentException;

namespace ContourExport;

/// <summary>
/// Coloca Toposolids de pista (asfalto) y vereda (hormigón) como subdivisiones de
/// cada terreno, recortando las regiones del StreetLayout a la sección del terreno
/// que cae dentro.
/// </summary>
internal static class SubdivisionBuilder
{
    public const string RoadAndSidewalkLayer = "CYMERIX TopoMap - Pistas y veredas";
    public const string AsphaltLayer = "TopoMap - Asfalto";
    public const string SidewalkLayer = "TopoMap - Vereda";

    /// <summary>
    /// Sidewalk thickness in metres, converted with MetersToInternal before it is written to the
    /// height parameter; road subdivisions get no height.
    /// </summary>
    public const double SidewalkHeight = 0.15;

    /// <summary>
    /// Passed as the fourth ClipTo argument for both roads and sidewalks.
    /// </summary>
    public const double ClipDistance = 300d;

    /// <summary>Crea las superficies en <paramref name="doc"/>, una transacción por terreno.</summary>
    public static ContourRequest Generate(
        Document doc,
        IReadOnlyList<Toposolid> toposolids,
        IReadOnlyList<IReadOnlyList<Point2D>> siteOutlines,
        StreetLayout layout,
        ModelPlacement placement,
        FailurePreprocessor gate)
    {
        // Material names are filled in up front, so the report carries them even when the early
        // return below skips all work.
        var report = new ContourRequest
        {
            AsphaltMaterialName = StringTable.GetString96(),
            SidewalkMaterialName = StringTable.GetString97(),
        };
        // With no roads and no sidewalks, nothing is clipped, no transaction is opened and the
        // gate is left untouched.
        if (layout.Roads.Count == 0 && layout.Sidewalks.Count == 0)
        {
            return report;
        }

        // Resolved once for all terrains; when null, sidewalk subdivisions are still created but
        // no height is set on them.
        var heightParameter = FindHeightParameter();
        var deletable = new HashSet<ElementId>();
        gate.Label = StringTable.GetString98();
        gate.DeleteFailing = true;
        // The filter reads the set that the jobs fill as they create subdivisions, so the gate's
        // filter matches only elements made by this call.
        gate.ElementFilter = id => deletable.Contains(id);
        try
        {
            // toposolids and siteOutlines are paired by index, so siteOutlines needs at least as
            // many entries as toposolids.
            for (var index = 0; index < toposolids.Count; index++)
            {
                var toposolid = toposolids[index];
                if (toposolid == null || !toposolid.IsValidObject)
                {
                    continue;
                }

                var roads = StreetPlanner.ClipTo(layout.Roads, siteOutlines[index], 0.05, ClipDistance, true);
                var sidewalks = StreetPlanner.ClipTo(layout.Sidewalks, siteOutlines[index], 0.05, ClipDistance, true);
                // A terrain with nothing inside its outline gets no transaction at all.
                if (roads.Count == 0 && sidewalks.Count == 0)
                {
                    continue;
                }

                using var tx = new Transaction(doc, StringTable.GetString99());
                tx.Start();
                // The gate is attached before any subdivision is created in this transaction.
                gate.ConfigureTransaction(tx);

                // Materials are looked up by name inside each transaction, so a later terrain
                // reuses them once an earlier transaction has committed.
                var asphaltMaterial = EnsureMaterial(doc, StringTable.GetString96(), new Color(58, 61, 69));
                var concreteMaterial = EnsureMaterial(doc, StringTable.GetString97(), new Color(201, 198, 189));
                var asphalt = new SubdivisionJob(
                    doc, toposolid, placement, asphaltMaterial, null,
                    heightParameter, deletable, StringTable.GetString100());
                var concrete = new SubdivisionJob(
                    doc, toposolid, placement, concreteMaterial, SidewalkHeight,
                    heightParameter, deletable, StringTable.GetString101());

                // Roads are subdivided before sidewalks, and both jobs cut from the same source
                // toposolid within this transaction.
                asphalt.Subdivide(roads);
                concrete.Subdivide(sidewalks);

                // The stopwatch starts after both jobs have run, so the reported seconds cover
                // only the commit.
                var stopwatch = Stopwatch.StartNew();
                var committed = tx.Commit() == Autodesk.Revit.DB.TransactionStatus.Committed;
                report.SectorTimings.Add(string.Format(CultureInfo.InvariantCulture,
                    StringTable.GetString102(),
                    index + 1,
                    string.Join(StringTable.GetString103(), asphalt.SubdivisionLog.Concat(concrete.SubdivisionLog)),
                    stopwatch.Elapsed.TotalSeconds));
                TerrainBuilder.GetLogSink()?.Invoke(report.SectorTimings[^1]);
                // Counts and areas grow only when the commit succeeded, and only subdivisions
                // still valid afterwards are counted; failed regions are added either way.
                if (committed)
                {
                    report.RoadCount += asphalt.Subdivisions.Count(t => t.IsValidObject);
                    report.SidewalkCount += concrete.Subdivisions.Count(t => t.IsValidObject);
                    report.RoadArea += asphalt.TotalArea;
                    report.SidewalkArea += concrete.TotalArea;
                }
                report.FailedRegionCount += asphalt.FailedRegionCount + concrete.FailedRegionCount;
                foreach (var warning in asphalt.RegionDetails.Concat(concrete.RegionDetails))
                {
                    // At most six distinct failure messages are kept across all terrains.
                    if (report.FailureDetails.Count < 6 && !report.FailureDetails.Contains(warning))
                    {
                        report.FailureDetails.Add(warning);
                    }
                }
            }
        }
        finally
        {
            // This reset also runs when an exception escapes, so the gate does not keep this
            // call's filter.
            gate.DeleteFailing = false;
            gate.ElementFilter = null;
            gate.Label = null;
        }

        return report;
    }

    /// <summary>
    /// Projects a ring given in metres through the placement into internal units at height z and
    /// builds a closed line loop, or returns null when fewer than three distinct points remain.
    /// </summary>
    internal static CurveLoop TryMaterializeAreaOf(
        Document doc, IReadOnlyList<Point2D> area, ModelPlacement placement, double z = 0)
    {
        // Points closer than twice the short curve tolerance would give lines too short to create,
        // so they are merged.
        var tolerance = doc.Application.ShortCurveTolerance * 2;
        var loop = new List<XYZ>();
        foreach (var point in area)
        {
            var local = placement.ToLocal(point);
            var xyz = new XYZ(UnitConverter.MetersToInternal(local.X), UnitConverter.MetersToInternal(local.Y), z);
            // Only consecutive near-duplicates are dropped; with tolerance t, the points A, A+t/2,
            // B keep just A and B.
            if (loop.Count == 0 || loop[^1].DistanceTo(xyz) > tolerance)
            {
                loop.Add(xyz);
            }
        }
        // Drops trailing points that nearly coincide with the first, such as an explicit closing
        // point: A, B, C, A becomes A, B, C.
        while (loop.Count > 1 && loop[0].DistanceTo(loop[^1]) <= tolerance)
        {
            loop.RemoveAt(loop.Count - 1);
        }
        if (loop.Count < 3)
        {
            return null;
        }

        var curveLoop = new CurveLoop();
        for (var index = 0; index < loop.Count; index++)
        {
            // The modulo index joins the last point back to the first, closing the loop.
            curveLoop.Append(Line.CreateBound(loop[index], loop[(index + 1) % loop.Count]));
        }
        return curveLoop;
    }

    /// <summary>
    /// Returns the first material whose name matches exactly; otherwise it creates one and sets its
    /// shading and surface pattern colour, which needs an open transaction.
    /// </summary>
    internal static ElementId EnsureMaterial(Document doc, string name, Color color)
    {
        var existing = new FilteredElementCollector(doc)
            .OfClass(typeof(Material))
            .Cast<Material>()
            .FirstOrDefault(material => material.Name == name);
        if (existing != null)
        {
            return existing.Id;
        }

        var id = Material.Create(doc, name);
        if (doc.GetElement(id) is Material created)
        {
            created.Color = color;
            created.SurfaceForegroundPatternColor = color;
        }
        return id;
    }

    /// <summary>
    /// Tries two parameter names in order and returns the first that parses as a BuiltInParameter
    /// member, or null when neither parses.
    /// </summary>
    private static BuiltInParameter? FindHeightParameter()
    {
        foreach (var name in new[] { StringTable.GetString104(), StringTable.GetString105() })
        {
            if (Enum.TryParse<BuiltInParameter>(name, out var parameter))
            {
                return parameter;
            }
        }
        return null;
    }

    /// <summary>
    /// Cuts one source toposolid with one material, mark and optional height, and collects the
    /// created elements, area, log lines and failures for the report.
    /// </summary>
    private sealed class SubdivisionJob
    {
        private readonly Document document;
        private readonly Toposolid source;
        private readonly ModelPlacement placement;
        private readonly ElementId material;
        private readonly double? height;
        private readonly BuiltInParameter? heightParameter;
        /// <summary>
        /// Shared with Generate, whose gate filter reads it; each created subdivision id is added
        /// here.
        /// </summary>
        private readonly HashSet<ElementId> deletable;
        private readonly string mark;
        /// <summary>
        /// First line of the most recent caught exception, quoted in a single-region failure
        /// message.
        /// </summary>
        private string lastError;

        public SubdivisionJob(
            Document document,
            Toposolid source,
            ModelPlacement placement,
            ElementId material,
            double? height,
            BuiltInParameter? heightParameter,
            HashSet<ElementId> deletable,
            string mark)
        {
            this.document = document;
            this.source = source;
            this.placement = placement;
            this.material = material;
            this.height = height;
            this.heightParameter = heightParameter;
            this.deletable = deletable;
            this.mark = mark;
        }

        public List<Toposolid> Subdivisions { get; } = [];

        public double TotalArea { get; private set; }

        public int FailedRegionCount { get; private set; }

        public List<string> RegionDetails { get; } = [];

        public List<string> SubdivisionLog { get; } = [];

        /// <summary>
        /// Tries all regions in one CreateSubDivision call and, on failure, splits the list in half
        /// and retries each half, so a bad region costs only itself. With five regions failing
        /// together, they split into two and three, and if the three fail they split into one and
        /// two. A single failing region is recorded with its area, point counts, mean outer point
        /// and last error.
        /// </summary>
        public void Subdivide(List<StreetRegion> regions)
        {
            if (regions.Count == 0)
            {
                return;
            }

            // Each region yields its outer loop followed by its hole loops; a region whose outer
            // loop collapses yields nothing.
            var candidates = regions.SelectMany(MaterializeRegionCandidates).ToList();
            if (candidates.Count > 0 && TryFaces(candidates))
            {
                // Area is summed from the regions themselves, not measured on the created element.
                TotalArea += regions.Sum(region => region.Area);
                return;
            }

            if (regions.Count == 1)
            {
                FailedRegionCount++;
                var region = regions[0];
                RegionDetails.Add(string.Format(CultureInfo.InvariantCulture,
                    StringTable.GetString200(),
                    region.Area,
                    region.Outer.Count,
                    region.Holes.Count,
                    region.Outer.Average(point => point.X),
                    region.Outer.Average(point => point.Y),
                    lastError));
                return;
            }

            var half = regions.Count / 2;
            Subdivide(regions.Take(half).ToList());
            Subdivide(regions.Skip(half).ToList());
        }

        private bool TryFaces(IList<CurveLoop> candidates)
        {
            try
            {
                var stopwatch = Stopwatch.StartNew();
                var created = source.CreateSubDivision(document, candidates);
                SubdivisionLog.Add(string.Format(CultureInfo.InvariantCulture,
                    StringTable.GetString201(),
                    candidates.Count,
                    candidates.Sum(loop => loop.NumberOfCurves()),
                    stopwatch.Elapsed.TotalSeconds));
                TerrainBuilder.GetLogSink()?.Invoke(StringTable.GetString202() + SubdivisionLog[^1]);
                // The log line is written before this check, so attempts that return no element
                // are logged too.
                if (created == null)
                {
                    return false;
                }

                // Registered as deletable before its parameters are set, so the gate's filter
                // covers it from here on.
                deletable.Add(created.Id);
                Subdivisions.Add(created);

                // Material, sidewalk height in internal units and mark are written through
                // parameters that may be absent; a missing parameter skips that step.
                created.get_Parameter(BuiltInParameter.DPART_MATERIAL_ID_PARAM)?.Set(material);
                if (height.HasValue && heightParameter.HasValue)
                {
                    created.get_Parameter(heightParameter.Value)?.Set(UnitConverter.MetersToInternal(height.Value));
                }
                created.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)
                       ?.Set(mark);
                return true;
            }
            catch (Exception exception)
                when (exception is RevitException or Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Only Revit argument and invalid operation exceptions become a false result; any
                // other exception propagates out of Subdivide and Generate.
                lastError = exception.Message.Split('\n')[0].Trim();
                return false;
            }
        }

        /// <summary>
        /// Holes are emitted only after a valid outer loop, and a hole that collapses is skipped
        /// while the rest of the region is still tried.
        /// </summary>
        private IEnumerable<CurveLoop> MaterializeRegionCandidates(StreetRegion region)
        {
            var outer = TryMaterializeAreaOf(document, region.Outer, placement);
            if (outer == null)
            {
                yield break;
            }
            yield return outer;

            foreach (var hole in region.Holes)
            {
                var loop = TryMaterializeAreaOf(document, hole, placement);
                if (loop != null)
                {
                    yield return loop;
                }
            }
        }
    }
}
