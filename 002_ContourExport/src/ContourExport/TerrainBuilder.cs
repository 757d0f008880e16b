/*
 * Builds terrain in a Revit document from a prepared topography result. It picks a model
 * placement, splits the points into sectors, creates toposolids and, when asked, native contours,
 * model-line contours, buildings and streets, all inside one transaction group. If no toposolid
 * results, the group is rolled back; otherwise it is assimilated. After the group it writes
 * DXF/CSV exports, measures how far the built surface is from sampled grid and contour points, and
 * checks georeference deviation. A private context object gathers every result, timing and
 * warning, then renders the report, stores it as the static last log, writes a log file and may
 * show a dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;

using Localization;
using CYMERIX.TopoMap.Core;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Export;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Revit.Builders;
using CYMERIX.TopoMap.UI;
using CYMERIX.TopoMap.UI.Creation;

namespace ContourExport;

internal static class TerrainBuilder
{
    public const string CreateTopographyCaption = "Crear topografía";
    private const string LogCategory = "CYMERIX TopoMap";
    /// <summary>
    /// Upper target for how many model curves SampleModelLinePoints visits; the step is derived
    /// from it by integer division, so the real count can be higher.
    /// </summary>
    private const int MaxSampledCurves = 60;
    /// <summary>
    /// Normalized positions along each sampled model curve, so every visited curve gives five check
    /// points spread between its ends.
    /// </summary>
    private static readonly double[] PreviewCurveParameters = { 0.1, 0.3, 0.5, 0.7, 0.9 };
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    /// <summary>
    /// Full text of the most recent report, held statically across runs. It stays null until
    /// WriteReport has run at least once.
    /// </summary>
    private static string? LastLog;
    /// <summary>
    /// Optional callback that receives one formatted line per timed step from LogStep, whatever
    /// that step's duration.
    /// </summary>
    private static Action<string>? LogSink;

    /// <summary>
    /// Returns the report text that the last WriteReport stored, including its result headline and
    /// the list of slow-step timings.
    /// </summary>
    public static string? GetLastLog()
    {
        return LastLog;
    }

    private static void SetLastLog(string value)
    {
        LastLog = value;
    }

    internal static Action<string>? GetLogSink()
    {
        return LogSink;
    }

    /// <summary>
    /// Replaces the current sink outright, so only the last registered callback receives step
    /// lines.
    /// </summary>
    internal static void SetLogSink(Action<string> value)
    {
        LogSink = value;
    }

    /// <summary>
    /// Runs the whole creation in a fixed order: placement, sectors, native contours, toposolids,
    /// contour preview and model lines, buildings, streets, then commit or rollback. Exports,
    /// surface checks and the report come after the group. The later steps rely on the toposolids
    /// made before them, so that order must hold. Returns true when the context holds at least one
    /// toposolid.
    /// </summary>
    public static bool BuildTopography(Document document, TopoResult topo, CreateOptions options, bool showReport = true)
    {
        var stopwatch = Stopwatch.StartNew();
        var projectWarnings = new List<string>();
        // With georeference plus project coordinates, the placement is read from the document's
        // shared coordinates and any problems go into projectWarnings. In every other case it is
        // computed from the topography and the chosen reference point and elevation mode.
        var placement = options.Georeference && options.UseProjectCoordinates
            ? SharedCoordinates.BuildPlacement(document, topo.Zone, projectWarnings)
            : PlacementCalculator.Compute(topo, new PlacementOptions
            {
                ReferencePoint = options.ReferencePoint,
                ElevationMode = options.ElevationMode
            });

        // The context must hold placement, level and failure handler before any builder runs,
        // because every later step reads them from it.
        var context = new CreationContext(topo, options);
        context.SetPlacement(placement);
        context.SetLevel((Level)document.GetElement(new ElementId(options.LevelId)));
        context.SetFailures(new FailurePreprocessor());
        // Warnings from reading shared coordinates are copied into the annotations, which the
        // report later lists line by line.
        context.GetAnnotations().AddRange(projectWarnings);

        // Contour lines are needed both for model lines and for the DXF file, so either option is
        // enough to build the preview.
        var includeLines = options.ModelLines || options.DxfPath != null;
        // The group collects every transaction made below so that, when it ends, it can be merged
        // into one undo step or undone as a whole.
        using (var group = new TransactionGroup(document, StringTable.GetString52()))
        {
            group.Start();

            // Here the placement is computed, not read, so it is written into the document's
            // shared coordinates. When the write reports it did not place, the returned text is
            // stored as the coordinate-system message.
            if (options.Georeference && !options.UseProjectCoordinates)
            {
                try
                {
                    // The source label is the source code when one exists, else the plain file
                    // name of the source path.
                    context.SetPlaced(SharedCoordinates.WritePlacement(document, placement,
                        ReferenceGeoPoint(topo, options.ReferencePoint),
                        topo.Source?.Code ?? Path.GetFileName(topo.SourceFilePath),
                        context.GetFailures()));
                    if (!context.IsPlaced())
                        context.SetProjectCoordinateSystem(StringTable.GetString53());
                }
                catch (Exception exception) when (exception is Autodesk.Revit.Exceptions.ArgumentException or Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    // A Revit argument or invalid-operation error is not rethrown; its message
                    // becomes the coordinate-system message, and that later blocks the deviation
                    // check and changes the placement lines of the report.
                    context.SetProjectCoordinateSystem(exception.Message);
                }
            }

            // Streets count as wanted only when roads or sidewalks are enabled and at least one
            // road is given.
            var wantsStreets = (options.CreateRoads || options.CreateSidewalks)
                && options.Roads != null && options.Roads.Count > 0;
            // An explicit positive SectorMaxPoints wins. Otherwise the cap is 2500 points when
            // streets are wanted and no cap at all (int.MaxValue) when they are not.
            var effectiveSectorMaxPoints = options.SectorMaxPoints > 0
                ? options.SectorMaxPoints
                : wantsStreets ? 2500 : int.MaxValue;
            // With sectorizing on and no explicit cap, the cap becomes the smaller of the value
            // above and the count that splits the grid into SectorCount parts. Example: no streets
            // gives int.MaxValue, so the per-count value is used as is.
            if (options.Sectorize && options.SectorMaxPoints <= 0)
                effectiveSectorMaxPoints = Math.Min(effectiveSectorMaxPoints,
                    ToposolidSectors.MaxPointsFor(topo.UtmGrid, options.SectorCount));

            var plannedSectors = ToposolidSectors.Build(topo, effectiveSectorMaxPoints, options.TerrainTolerance);
            // The valid point count is the sum over all planned sectors. The report shows it in
            // place of the raw grid count and flags a drop of more than 2 percent.
            context.SetValidPointCount(plannedSectors.Sum(m => m.Points.Count));

            // Each sector keeps its UTM ring next to the local points and outline; the street step
            // later reads that ring by toposolid index.
            var sectorPlans = plannedSectors.Select(m => new PlanarOutline
            {
                Name = m.Label,
                Points3D = placement.ToLocal(m.Points),
                OuterPoints = placement.ToLocal(m.Ring),
                UtmRing = m.Ring
            }).ToList();
            context.LogStep(StringTable.GetString54(), stopwatch);

            // Default toposolid type from the options; the native-contour branch can replace it.
            var typeId = new ElementId(options.ToposolidTypeId);

            if (options.NativeContours)
            {
                // The lowest and highest grid elevations go through the placement with zero
                // easting and northing only to get their local Z values, which bound the contour
                // range.
                context.SetContourType(ContourBuilder.CreateContours(
                    document,
                    typeId,
                    options.Contours.Interval,
                    options.Contours.MasterEvery,
                    placement.ToLocal(0, 0, topo.Statistics.MinElevation).Z,
                    placement.ToLocal(0, 0, topo.Statistics.MaxElevation).Z,
                    context.GetFailures()));
                // With native contours, the toposolids use the type returned with the contours set
                // and not the type chosen in the options.
                typeId = context.GetContourType().TypeId;
            }

            context.LogStep(StringTable.GetString55(), stopwatch);
            // The last argument is passed as null. The returned result supplies the toposolid list
            // that GetToposolids reads for the rest of the run.
            context.SetSectorData(ToposolidBuilder.CreateToposolids(document, sectorPlans, typeId, context.GetLevel().Id, context.GetFailures(), null));
            context.LogStep(StringTable.GetString56(), stopwatch);

            // Runs after the toposolids exist, because the preview is contoured from their
            // triangulated surface.
            if (includeLines)
                context.SetContours(CreateContourPreview(topo, options, placement, context));

            // Model lines are built only from a non-empty preview. The spline spacing floor is 2
            // percent of the cell size but never under 0.01: a 5 m cell gives 0.1, a 0.25 m cell
            // gives 0.01.
            if (options.ModelLines && context.GetContours() != null && context.GetContours().Count > 0)
                context.SetModelLineResult(ContourBuilder.BuildContours(document, context.GetContours(), placement,
                    new ContourBuildOptions
                    {
                        Mode = options.UsePolyline ? ContourCurveMode.Polyline : ContourCurveMode.Spline,
                        Group = options.GroupLines,
                        MasterLineWeight = options.MasterLineWeight,
                        MinorLineWeight = options.MinorLineWeight,
                        SplineMinSpacingMeters = Math.Max(0.01, topo.Statistics.CellSize * 0.02)
                    }, context.GetFailures()));
            context.LogStep(StringTable.GetString57(), stopwatch);

            // Buildings are placed only when at least one building was supplied.
            if (options.Buildings != null && options.Buildings.Count > 0)
                CreateBuildings(document, topo, options, placement, context);
            context.LogStep(StringTable.GetString58(), stopwatch);

            // Streets need at least one toposolid to drape onto. When only sidewalks are enabled,
            // the planned roads are cleared and the sidewalks stay.
            if ((options.CreateRoads || options.CreateSidewalks) && options.Roads is { Count: > 0 } && context.GetToposolids().Count > 0)
            {
                // The layout is clipped to the terrain polygon, or to the area's UTM rectangle
                // when there is no usable polygon.
                var layout = StreetPlanner.Build(options.Roads, topo.Zone, ContourClipPolygon(topo),
                    options.CreateSidewalks, options.SidewalkWidth);
                if (!options.CreateRoads)
                    layout.Roads.Clear();
                var terrain = context.GetToposolids().Where(m => m.IsValidObject).ToList();
                // Outlines are looked up by each toposolid's index in Toposolids, so the two
                // lists must stay aligned; a toposolid that is no longer valid is dropped, but its
                // footprint is still taken from its original index.
                var footprints = terrain.Select(m => context.GetSectorData().Outlines[context.GetSectorData().Toposolids.IndexOf(m)].UtmRing).ToList();
                context.SetRoadSummary(SubdivisionBuilder.Generate(document, terrain, footprints, layout, placement, context.GetFailures()));
            }
            context.LogStep(StringTable.GetString59(), stopwatch);

            // With no toposolid left, every change in the group is undone. Placed is reset because
            // a shared-coordinate write made above was undone with it.
            if (context.GetToposolids().Count > 0)
                group.Assimilate();
            else
            {
                group.RollBack();
                context.SetRolledBack(true);
                context.SetPlaced(false);
            }
        }

        // Exports run after the group closes, so files are written even when the model changes
        // were rolled back.
        ExportArtifacts(topo, options, context);

        // Only toposolids that are still valid elements are measured; after a rollback the list
        // can be empty and every check is skipped.
        var physicalToposolids = context.GetToposolids().Where(m => m.IsValidObject).Cast<Element>().ToList();
        if (physicalToposolids.Count > 0)
        {
            // Primary deltas compare the surface with up to five labelled grid cells; secondary
            // deltas use points taken along the model-line contours.
            context.SetPrimaryDeltas(ContourBuilder.MeasureSurface(
                physicalToposolids,
                SamplePoints(topo.UtmGrid, topo.PolygonUtm, placement)));
            if (context.GetModelLineResult() != null && context.GetModelLineResult().GroupedElementIds.Count > 0)
                context.SetSecondaryDeltas(ContourBuilder.MeasureSurface(
                    physicalToposolids,
                    SampleModelLinePoints(document, context.GetModelLineResult().GroupedElementIds)));
        }

        // Deviation is measured only for a georeferenced run that reported no coordinate-system
        // message and was not rolled back.
        if (options.Georeference && context.GetProjectCoordinateSystem() == null && !context.WasRolledBack())
        {
            // Each probe is paired as local point to UTM point so the measurement can compare
            // where the document puts the local point with its known UTM position.
            context.SetDeviation(SharedCoordinates.MeasureDeviation(document,
                GridProbePoints(topo.UtmGrid).Select(m => new KeyValuePair<Point3D, Point3D>(placement.ToLocal(m.X, m.Y, m.Z), m))));
            // The meridian convergence at the area centre is stored for the report.
            context.SetConvergenceDegrees(CoordinateTransformer.GetDistortion(topo.Area.Center, topo.Zone).ConvergenceDegrees);
        }

        context.LogStep(StringTable.GetString60(), stopwatch);
        context.WriteReport(showReport);
        // Counts the toposolids in the list, not only the valid ones.
        return context.GetToposolids().Count > 0;
    }

    /// <summary>
    /// Uses the area polygon when it has at least three vertices; otherwise returns the area's UTM
    /// envelope as four corners, going southwest, southeast, northeast, northwest.
    /// </summary>
    private static IReadOnlyList<Point2D> ContourClipPolygon(TopoResult topo)
    {
        if (topo.PolygonUtm is { Count: >= 3 })
            return topo.PolygonUtm;

        var envelope = topo.Area.GetUtmEnvelope(topo.Zone);
        return new List<Point2D>
        {
            new Point2D(envelope.MinEasting, envelope.MinNorthing),
            new Point2D(envelope.MaxEasting, envelope.MinNorthing),
            new Point2D(envelope.MaxEasting, envelope.MaxNorthing),
            new Point2D(envelope.MinEasting, envelope.MaxNorthing)
        };
    }

    /// <summary>
    /// Buildings are prepared against the same clip ring and grid as the terrain. Planning warnings
    /// go straight into the context list that the report prints.
    /// </summary>
    private static void CreateBuildings(Document document, TopoResult topo, CreateOptions options, ModelPlacement placement, CreationContext context)
    {
        var terrainRing = ContourClipPolygon(topo);
        var prisms = BuildingPlanner.Prepare(options.Buildings, topo.Zone, terrainRing, topo.UtmGrid,
            options.IncludeEstimatedBuildings, options.EstimatedBuildingHeight, context.GetBuildingWarnings());
        context.SetBuildingSummary(PrismShapeWriter.WriteBuildings(document, prisms, placement, context.GetFailures()));
    }

    /// <summary>
    /// Any reference kind other than the four corners, including the centre, maps to the area
    /// centre.
    /// </summary>
    private static GeoPoint ReferenceGeoPoint(TopoResult topo, ReferencePointKind kind)
    {
        return kind switch
        {
            ReferencePointKind.SouthWest => topo.Area.SouthWest,
            ReferencePointKind.SouthEast => topo.Area.SouthEast,
            ReferencePointKind.NorthWest => topo.Area.NorthWest,
            ReferencePointKind.NorthEast => topo.Area.NorthEast,
            _ => topo.Area.Center
        };
    }

    /// <summary>
    /// Yields up to five UTM points: the grid centre cell and cells two in from each corner,
    /// clamped for small grids. Example: 100 columns by 80 rows gives (50,40), (2,2), (97,2),
    /// (2,77), (97,77).
    /// </summary>
    private static IEnumerable<Point3D> GridProbePoints(ElevationGrid grid)
    {
        var columns = grid.Columns;
        var rows = grid.Rows;
        var probes = new[]
        {
            (columns / 2, rows / 2),
            (Math.Min(2, columns - 1), Math.Min(2, rows - 1)),
            (Math.Max(0, columns - 3), Math.Min(2, rows - 1)),
            (Math.Min(2, columns - 1), Math.Max(0, rows - 3)),
            (Math.Max(0, columns - 3), Math.Max(0, rows - 3))
        };

        foreach (var (column, row) in probes)
        {
            var elevation = grid[column, row];
            // Cells with no elevation (NaN) are skipped, so fewer than five points can come out.
            if (float.IsNaN(elevation))
                continue;

            yield return new Point3D(grid.CellCenterX(column), grid.CellCenterY(row), elevation);
        }
    }

    /// <summary>
    /// Contours the built toposolids rather than the source grid, so the preview matches the
    /// terrain that was actually created. It falls back to the precomputed contours when that
    /// cannot be done.
    /// </summary>
    private static IReadOnlyList<ContourLine> CreateContourPreview(
        TopoResult topo,
        CreateOptions options,
        ModelPlacement placement,
        CreationContext context)
    {
        var surfaces = context.GetToposolids().Where(m => m.IsValidObject).Cast<Element>().ToList();
        // With no valid toposolid, or with any sector message, the precomputed contours are used
        // instead.
        if (surfaces.Count == 0 || context.GetSectorData().Messages.Count > 0)
        {
            context.SetLastError(StringTable.GetString61());
            return topo.Contours;
        }

        try
        {
            // The valid toposolids are triangulated through the placement, and the triangle count
            // is kept for the context.
            var triangles = TinMeshBuilder.BuildTriangles(surfaces, placement);
            context.SetTriangleCount(triangles.Count);
            context.SetLastError(StringTable.GetString62());
            // The options' contour settings are applied with a tolerance of 0.0001 and a default
            // final argument.
            return TinContourer.Generate(triangles, options.Contours, 0.0001, default);
        }
        catch (ArgumentException exception)
        {
            // An argument error during meshing or contouring gives an empty list plus a preview
            // error line, so model lines and the DXF get nothing.
            context.SetPreviewError(exception.Message);
            return new List<ContourLine>();
        }
    }

    /// <summary>
    /// Both exports share one try block, so an IO or access error in the DXF write also skips the
    /// CSV write. Either error becomes an export message and is not thrown.
    /// </summary>
    private static void ExportArtifacts(TopoResult topo, CreateOptions options, CreationContext context)
    {
        try
        {
            // The DXF is written only when contours exist, which needs model lines or a DXF path
            // to have triggered the preview.
            if (options.DxfPath != null && context.GetContours() != null)
            {
                DxfWriter.Write(options.DxfPath, context.GetContours());
                context.GetExportMessages().Add(StringTable.GetString63() + options.DxfPath);
            }

            if (options.CsvPath != null)
            {
                CsvWriter.Write(options.CsvPath, topo.UtmGrid);
                context.GetExportMessages().Add(StringTable.GetString64() + options.CsvPath);
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            context.GetExportMessages().Add(StringTable.GetString65() + exception.Message);
        }
    }

    /// <summary>
    /// For each of five labelled target cells, laid out as in GridProbePoints, finds the nearest
    /// cell that has an elevation, lies inside the ring and is not already taken. It yields that
    /// cell's centre in local coordinates under the target's label.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, Point3D>> SamplePoints(ElevationGrid grid, IReadOnlyList<Point2D> ring, ModelPlacement placement)
    {
        var columns = grid.Columns;
        var rows = grid.Rows;
        var candidates = new List<KeyValuePair<string, (int, int)>>
        {
            new(StringTable.GetString194(), (columns / 2, rows / 2)),
            new(StringTable.GetString195(), (Math.Min(2, columns - 1), Math.Min(2, rows - 1))),
            new(StringTable.GetString196(), (Math.Max(0, columns - 3), Math.Min(2, rows - 1))),
            new(StringTable.GetString197(), (Math.Min(2, columns - 1), Math.Max(0, rows - 3))),
            new(StringTable.GetString198(), (Math.Max(0, columns - 3), Math.Max(0, rows - 3)))
        };
        // Cells already given to an earlier label are excluded, so no two labels share a cell even
        // when targets coincide on a small grid.
        var used = new HashSet<(int Column, int Row)>();
        foreach (var candidate in candidates)
        {
            (int Column, int Row)? found = null;
            // Searching square rings up to the larger grid side covers the whole grid from any
            // start cell.
            var maximumRing = Math.Max(columns, rows);
            // The search stops at the first ring that holds any usable cell. Within that ring the
            // cell with the smallest squared distance wins, so an edge-middle cell beats a corner
            // cell.
            for (var offset = 0; offset < maximumRing && !found.HasValue; offset++)
            {
                var best = double.MaxValue;
                var minimumRow = Math.Max(0, candidate.Value.Item2 - offset);
                var maximumRow = Math.Min(rows - 1, candidate.Value.Item2 + offset);
                for (var row = minimumRow; row <= maximumRow; row++)
                {
                    // Top and bottom rows of a ring are scanned cell by cell; rows in between jump
                    // by twice the offset and visit only the left and right columns. Example:
                    // target (5,5), offset 1 visits (4..6,4), (4,5), (6,5) and (4..6,6), eight
                    // cells.
                    var step = Math.Abs(row - candidate.Value.Item2) == offset || offset == 0 ? 1 : 2 * offset;
                    for (var column = candidate.Value.Item1 - offset; column <= candidate.Value.Item1 + offset; column += step)
                    {
                        // Columns outside the grid are skipped here; rows were already clamped.
                        if (column < 0 || column >= columns || used.Contains((column, row)) || !IsSampleCellValid(column, row))
                            continue;

                        var squaredDistance = Math.Pow(column - candidate.Value.Item1, 2)
                            + Math.Pow(row - candidate.Value.Item2, 2);
                        if (squaredDistance >= best)
                            continue;

                        best = squaredDistance;
                        found = (column, row);
                    }
                }
            }
            // A label with no usable cell anywhere yields nothing, so fewer than five samples can
            // come out.
            if (!found.HasValue)
                continue;

            used.Add(found.Value);
            yield return new KeyValuePair<string, Point3D>(candidate.Key,
                placement.ToLocal(grid.CellCenterX(found.Value.Column), grid.CellCenterY(found.Value.Row),
                    grid[found.Value.Column, found.Value.Row]));
        }

        // A cell is usable when it has an elevation and, when the ring has at least three
        // vertices, its centre lies inside the ring more than two cell widths from the boundary.
        // Example: a cell width of 5 needs a distance over 10.
        bool IsSampleCellValid(int column, int row)
        {
            if (float.IsNaN(grid[column, row]))
                return false;
            if (ring is not { Count: >= 3 })
                return true;

            var easting = grid.CellCenterX(column);
            var northing = grid.CellCenterY(row);
            return PolygonMath.Contains(ring, easting, northing)
                && PolygonMath.DistanceToBoundary(ring, easting, northing) > 2.0 * grid.CellWidth;
        }
    }

    /// <summary>
    /// Visits every step-th id and samples each model curve at the five normalized preview
    /// positions, converting internal units to metres. Example: 150 ids give step 2, so 75 curves
    /// and 375 points; 59 ids give step 1.
    /// </summary>
    private static List<KeyValuePair<string, Point3D>> SampleModelLinePoints(Document document, List<ElementId> ids)
    {
        var result = new List<KeyValuePair<string, Point3D>>();
        var step = Math.Max(1, ids.Count / MaxSampledCurves);

        for (var position = 0; position < ids.Count; position += step)
        {
            // Ids that no longer resolve to a model curve are skipped without adding points.
            if (document.GetElement(ids[position]) is not ModelCurve curve)
                continue;

            var geometry = curve.GeometryCurve;
            foreach (var parameter in PreviewCurveParameters)
            {
                var point = geometry.Evaluate(parameter, true);
                result.Add(new KeyValuePair<string, Point3D>(StringTable.GetString66(),
                    new Point3D(UnitConverter.InternalToMeters(point.X), UnitConverter.InternalToMeters(point.Y), UnitConverter.InternalToMeters(point.Z))));
            }
        }

        return result;
    }

    /// <summary>
    /// Mutable holder shared by every step of one BuildTopography run. It collects placement,
    /// builder results, messages and timings, and then renders both the full report and the short
    /// dialog lines from them.
    /// </summary>
    private sealed class CreationContext
    {
        private readonly TopoResult topo;
        private readonly CreateOptions options;
        private ModelPlacement placement;
        private int validPointCount;
        private Level level;
        private bool placed;
        private bool rolledBack;
        private string projectCoordinateSystem;
        private PlacementDeviation deviation;
        private double convergenceDegrees;
        private ContourLayerInfo contourType;
        private IReadOnlyList<ContourLine> contours;
        private string lastError;
        private string previewError;
        private int triangleCount;
        private BuildResult modelLineResult;
        private FailurePreprocessor failures;
        private List<ContourPoint> primaryDeltas;
        private List<ContourPoint> secondaryDeltas;
        private BuildReport buildingSummary;
        private ContourRequest roadSummary;
        /// <summary>
        /// Starts as an empty result so GetToposolids returns an empty list before the toposolids
        /// are created, or when they never are.
        /// </summary>
        private SubdivisionResult sectorData = new SubdivisionResult();
        private readonly List<string> annotations = new();
        private readonly List<string> exportMessages = new();
        private readonly List<string> buildingWarnings = new();
        private readonly List<string> timingMessages = new();
        /// <summary>
        /// Set again by WriteReport; it decides whether per-sector street timings go into the
        /// report text.
        /// </summary>
        private bool showReport = true;

        public CreationContext(TopoResult topo, CreateOptions options)
        {
            this.topo = topo;
            this.options = options;
        }

        public ModelPlacement GetPlacement() => placement;
        public void SetPlacement(ModelPlacement value) => placement = value;
        public int GetValidPointCount() => validPointCount;
        public void SetValidPointCount(int value) => validPointCount = value;
        public Level GetLevel() => level;
        public void SetLevel(Level value) => level = value;
        public SubdivisionResult GetSectorData() => sectorData;
        public void SetSectorData(SubdivisionResult value) => sectorData = value;
        public bool IsPlaced() => placed;
        public void SetPlaced(bool value) => placed = value;
        public bool WasRolledBack() => rolledBack;
        public void SetRolledBack(bool value) => rolledBack = value;
        public string GetProjectCoordinateSystem() => projectCoordinateSystem;
        public void SetProjectCoordinateSystem(string value) => projectCoordinateSystem = value;
        public PlacementDeviation GetDeviation() => deviation;
        public void SetDeviation(PlacementDeviation value) => deviation = value;
        public double GetConvergenceDegrees() => convergenceDegrees;
        public void SetConvergenceDegrees(double value) => convergenceDegrees = value;
        public List<string> GetAnnotations() => annotations;
        /// <summary>
        /// Reads through the current sector data, so it always reflects the latest SetSectorData
        /// call.
        /// </summary>
        public List<Toposolid> GetToposolids() => GetSectorData().Toposolids;
        public ContourLayerInfo GetContourType() => contourType;
        public void SetContourType(ContourLayerInfo value) => contourType = value;
        public IReadOnlyList<ContourLine> GetContours() => contours;
        public void SetContours(IReadOnlyList<ContourLine> value) => contours = value;
        public string GetLastError() => lastError;
        public void SetLastError(string value) => lastError = value;
        public string GetPreviewError() => previewError;
        public void SetPreviewError(string value) => previewError = value;
        public int GetTriangleCount() => triangleCount;
        public void SetTriangleCount(int value) => triangleCount = value;
        public BuildResult GetModelLineResult() => modelLineResult;
        public void SetModelLineResult(BuildResult value) => modelLineResult = value;
        public FailurePreprocessor GetFailures() => failures;
        public void SetFailures(FailurePreprocessor value) => failures = value;
        public List<ContourPoint> GetPrimaryDeltas() => primaryDeltas;
        public void SetPrimaryDeltas(List<ContourPoint> value) => primaryDeltas = value;
        public List<ContourPoint> GetSecondaryDeltas() => secondaryDeltas;
        public void SetSecondaryDeltas(List<ContourPoint> value) => secondaryDeltas = value;
        public List<string> GetExportMessages() => exportMessages;
        public BuildReport GetBuildingSummary() => buildingSummary;
        public void SetBuildingSummary(BuildReport value) => buildingSummary = value;
        public ContourRequest GetRoadSummary() => roadSummary;
        public void SetRoadSummary(ContourRequest value) => roadSummary = value;
        public List<string> GetBuildingWarnings() => buildingWarnings;

        /// <summary>
        /// Sends every step to the sink but keeps in the report only steps of 0.05 s or more.
        /// Restarting the stopwatch makes each figure the time since the previous step.
        /// </summary>
        public void LogStep(string label, Stopwatch stopwatch)
        {
            var elapsed = stopwatch.Elapsed.TotalSeconds;
            GetLogSink()?.Invoke(string.Format(Invariant, StringTable.GetString116(), label, elapsed));
            if (elapsed >= 0.05)
                timingMessages.Add(string.Format(Invariant, StringTable.GetString116(), label, elapsed));
            stopwatch.Restart();
        }

        /// <summary>
        /// Builds the short list for the dialog: failure or partial-result lines, errors from each
        /// builder, and at most five preprocessor errors. An empty list means WriteReport shows no
        /// dialog.
        /// </summary>
        private List<string> BuildReportLines()
        {
            var lines = new List<string>();
            if (WasRolledBack() || GetToposolids().Count == 0)
            {
                lines.Add(StringTable.GetString117());
            }
            else if (GetSectorData().Messages.Count > 0)
            {
                // Partial result: shows how many toposolids were made against the planned sector
                // count.
                lines.Add(string.Format(Invariant, StringTable.GetString118(),
                    GetToposolids().Count, GetSectorData().Count));
            }

            if (GetProjectCoordinateSystem() != null && !WasRolledBack())
                lines.Add(StringTable.GetString119() + GetProjectCoordinateSystem());

            if (GetContourType() != null && GetContourType().Error != null)
                lines.Add(StringTable.GetString120() + GetContourType().Error);

            if (GetPreviewError() != null)
                lines.Add(StringTable.GetString121() + GetPreviewError());

            if (GetModelLineResult() != null && !GetModelLineResult().Committed)
                lines.Add(StringTable.GetString122());

            if (GetModelLineResult() != null && GetModelLineResult().Committed && GetModelLineResult().FailedCount > 0)
                lines.Add(string.Format(Invariant, StringTable.GetString123(), GetModelLineResult().FailedCount));

            if (GetBuildingSummary() != null && !GetBuildingSummary().GetCommitted()
                && (GetBuildingSummary().GetCreated() > 0 || GetBuildingSummary().GetFailedCount() > 0))
                lines.Add(StringTable.GetString124());

            if (GetRoadSummary() != null && GetRoadSummary().FailedRegionCount > 0)
                lines.Add(string.Format(Invariant, StringTable.GetString125(), GetRoadSummary().FailedRegionCount));

            // Example: eight preprocessor errors list the first five and then one line with the
            // remaining 3.
            foreach (var error in GetFailures().Errors.Take(5))
                lines.Add(StringTable.GetString126() + error);

            if (GetFailures().Errors.Count > 5)
                lines.Add(string.Format(Invariant, StringTable.GetString127(),
                    GetFailures().Errors.Count - 5));

            return lines;
        }

        /// <summary>
        /// Builds the full report text from the context, stores it with a result headline and the
        /// slow-step timings as the last log, writes it with a timestamp to a log file, and opens
        /// the dialog only when showReport is set and BuildReportLines returns anything.
        /// </summary>
        public void WriteReport(bool showReport)
        {
            this.showReport = showReport;

            var stats = topo.Statistics;
            var contourOptions = options.Contours;
            var placement = GetPlacement();
            var builder = new StringBuilder();
            builder.AppendLine(string.Format(Invariant, StringTable.GetString128(), topo.Source?.Name ?? Path.GetFileName(topo.SourceFilePath),
                topo.Polygon != null ? StringTable.GetString129() : string.Empty));
            // When the valid count is zero it falls back to the grid's total point count.
            builder.AppendLine(string.Format(Invariant, StringTable.GetString130(),
                GetValidPointCount() > 0 ? GetValidPointCount() : stats.PointCount, stats.CellSize,
                stats.MinElevation, stats.MaxElevation));
            // Flags dropped points only past a 2 percent loss. Example: 10000 points with 9700
            // valid is under 9800, so 300 is reported with the terrain tolerance.
            if (GetValidPointCount() > 0 && GetValidPointCount() < stats.PointCount * 0.98)
                builder.AppendLine(string.Format(Invariant, StringTable.GetString131(),
                    stats.PointCount - GetValidPointCount(), options.TerrainTolerance));

            // Placement text follows a fixed precedence: rolled back, then not georeferenced, then
            // a coordinate-system message, and only then the full georeference details.
            if (WasRolledBack())
                builder.AppendLine(StringTable.GetString132() + (options.Georeference ? StringTable.GetString134() : StringTable.GetString133()));
            else if (!options.Georeference)
                builder.AppendLine(string.Format(Invariant, StringTable.GetString135(), placement.Zone,
                    PlacementCalculator.Describe(placement.ReferencePoint), placement.ReferenceEasting, placement.ReferenceNorthing));
            else if (GetProjectCoordinateSystem() != null)
                builder.AppendLine(StringTable.GetString136() + GetProjectCoordinateSystem());
            else
            {
                builder.AppendLine(string.Format(Invariant, StringTable.GetString137(),
                    placement.Zone, placement.Zone.Epsg,
                    options.UseProjectCoordinates ? StringTable.GetString139() : IsPlaced() ? StringTable.GetString138() : string.Empty));
                builder.AppendLine(string.Format(Invariant, StringTable.GetString140(), placement.ReferenceEasting, placement.ReferenceNorthing,
                    placement.ElevationOffset,
                    options.UseProjectCoordinates ? string.Empty : StringTable.GetString141() + PlacementCalculator.Describe(placement.ReferencePoint) + StringTable.GetString31()));

                var deviation = GetDeviation();
                if (deviation != null && deviation.Count > 0)
                {
                    // When both the horizontal and vertical maximum deviation are under 0.01, only
                    // the number of checked points is shown; otherwise both maxima are printed.
                    builder.AppendLine(deviation.MaxHorizontalDeviation < 0.01 && deviation.MaxVerticalDeviation < 0.01
                        ? string.Format(Invariant, StringTable.GetString143(), deviation.Count)
                        : string.Format(Invariant, StringTable.GetString142(),
                            deviation.MaxHorizontalDeviation, deviation.MaxVerticalDeviation));
                }
                builder.AppendLine(string.Format(Invariant, StringTable.GetString144(), GetConvergenceDegrees()));
            }

            builder.AppendLine(string.Format(Invariant, StringTable.GetString145(),
                PlacementCalculator.Describe(placement.ElevationMode, placement.ElevationOffset), GetLevel().Name));
            foreach (var step in GetAnnotations())
                builder.AppendLine(StringTable.GetString146() + step);

            var sectors = GetSectorData();
            // The sector count line appears only when the terrain was split into more than one
            // sector.
            if (sectors.Count > 1)
                builder.AppendLine(string.Format(Invariant, StringTable.GetString147(), sectors.Count));

            if (GetToposolids().Count == 0)
                builder.AppendLine(StringTable.GetString148());
            else if (sectors.Messages.Count > 0)
                builder.AppendLine(string.Format(Invariant, StringTable.GetString149(), GetToposolids().Count, sectors.Count));

            // Sector messages get a different prefix for a single sector than for several.
            foreach (var message in sectors.Messages)
                builder.AppendLine((sectors.Count > 1 ? StringTable.GetString151() : StringTable.GetString150()) + message);

            if (sectors.Count == 1 && sectors.Messages.Count > 0)
                builder.AppendLine(StringTable.GetString152());

            var contourType = GetContourType();
            // Native-contour status: an error text takes priority, then a verified contour setup
            // with the minor and master intervals, else the type name alone.
            if (contourType != null)
            {
                if (contourType.Error != null)
                {
                    builder.AppendLine(StringTable.GetString153() + contourType.Error);
                }
                else if (contourType.ContoursVerified)
                {
                    builder.AppendLine(string.Format(Invariant, StringTable.GetString154(),
                        contourOptions.Interval, contourOptions.Interval * contourOptions.MasterEvery, contourType.TypeName));
                }
                else
                {
                    builder.AppendLine(StringTable.GetString155() + contourType.TypeName + StringTable.GetString156());
                }
            }

            if (GetPreviewError() != null)
                builder.AppendLine(StringTable.GetString157() + GetPreviewError());

            var contourData = GetModelLineResult();
            if (contourData != null)
            {
                // A committed model-line build reports contours and curves, and the group name
                // when there is one; an uncommitted build gets a single line.
                builder.AppendLine(contourData.Committed
                    ? string.Format(Invariant, StringTable.GetString159(), contourData.ContoursWithCurves, contourData.CreatedCurveCount,
                        contourData.GroupName != null ? StringTable.GetString160() + contourData.GroupName : string.Empty)
                    : StringTable.GetString158());
                if (contourData.SegmentFallbackCount > 0)
                    builder.AppendLine(string.Format(Invariant, StringTable.GetString161(), contourData.SegmentFallbackCount));
                if (contourData.FailedCount > 0)
                    builder.AppendLine(string.Format(Invariant, StringTable.GetString162(), contourData.FailedCount, ContourBuilder.CurveBudget));
                if (contourData.GroupFailed)
                    builder.AppendLine(StringTable.GetString163());
            }

            var buildings = GetBuildingSummary();
            if (buildings != null)
            {
                // Buildings: nothing created and nothing failed gets one message, uncommitted work
                // another, and only a committed build lists counts, category, material and
                // visibility.
                if (!buildings.GetCommitted() && buildings.GetCreated() == 0 && buildings.GetFailedCount() == 0)
                {
                    builder.AppendLine(StringTable.GetString164());
                }
                else if (!buildings.GetCommitted())
                {
                    builder.AppendLine(StringTable.GetString165());
                }
                else
                {
                    builder.AppendLine(string.Format(Invariant, StringTable.GetString166(),
                        buildings.GetCreated(),
                        buildings.GetCategoryName(),
                        buildings.GetEstimatedHeightCount() > 0 ? string.Format(Invariant, StringTable.GetString167(), buildings.GetEstimatedHeightCount()) : string.Empty,
                        StringTable.GetString168(),
                        buildings.GetMaterialName()));
                    if (buildings.GetFailedCount() > 0)
                        builder.AppendLine(string.Format(Invariant, StringTable.GetString169(), buildings.GetFailedCount()));
                    builder.AppendLine(buildings.GetCategoryHidden() ? StringTable.GetString171() : StringTable.GetString170());
                }
            }

            foreach (var warning in GetBuildingWarnings())
                builder.AppendLine(StringTable.GetString172() + warning);

            var roads = GetRoadSummary();
            if (roads != null)
            {
                // Streets: no road, no sidewalk and no failure gives one line; otherwise the area
                // and count of each kind are joined into a single line.
                if (roads.RoadCount + roads.SidewalkCount == 0 && roads.FailedRegionCount == 0)
                {
                    builder.AppendLine(StringTable.GetString173());
                }
                else
                {
                    var parts = new List<string>();
                    if (roads.RoadCount > 0)
                        parts.Add(string.Format(Invariant, StringTable.GetString174(), roads.RoadArea, roads.RoadCount, roads.AsphaltMaterialName));
                    if (roads.SidewalkCount > 0)
                        parts.Add(string.Format(Invariant, StringTable.GetString175(), roads.SidewalkArea, roads.SidewalkCount, SubdivisionBuilder.SidewalkHeight, roads.SidewalkMaterialName));
                    builder.AppendLine(StringTable.GetString176() + string.Join(StringTable.GetString177(), parts) + StringTable.GetString178());
                    if (roads.FailedRegionCount > 0)
                        builder.AppendLine(string.Format(Invariant, StringTable.GetString179(), roads.FailedRegionCount));
                    foreach (var detail in roads.FailureDetails)
                        builder.AppendLine(StringTable.GetString180() + detail);
                    // Sector timings are listed in the text only when no dialog is shown, so the log
                    // still records them.
                    if (!this.showReport)
                    {
                        foreach (var timing in roads.SectorTimings)
                            builder.AppendLine(StringTable.GetString181() + timing);
                    }
                }
            }

            foreach (var message in GetExportMessages())
                builder.AppendLine(message);

            // Only samples with a measured relative elevation count. The pass limit is 0.01 plus
            // the non-negative terrain tolerance: a tolerance of 0.05 gives 0.06, printed as 6
            // after scaling by 100.
            var primary = GetPrimaryDeltas()?.Where(m => m.GetRelativeElevation().HasValue).ToList();
            if (primary != null && primary.Count > 0)
            {
                var maximum = primary.Max(m => Math.Abs(m.GetRelativeElevation().Value));
                var tolerance = 0.01 + Math.Max(0d, options.TerrainTolerance);
                builder.AppendLine(maximum < tolerance
                    ? string.Format(Invariant, StringTable.GetString183(), primary.Count, tolerance * 100d)
                    : string.Format(Invariant, StringTable.GetString182(), maximum));
            }

            if (GetSecondaryDeltas() != null && GetSecondaryDeltas().Count > 0)
            {
                // DefaultIfEmpty keeps Max from throwing when no secondary sample has a value; the
                // reported maximum is then 0.
                var maximum = GetSecondaryDeltas()
                    .Where(m => m.GetRelativeElevation().HasValue)
                    .Select(m => Math.Abs(m.GetRelativeElevation().Value))
                    .DefaultIfEmpty(0d)
                    .Max();
                builder.AppendLine(string.Format(Invariant, StringTable.GetString184(), maximum, GetSecondaryDeltas().Count));
            }

            foreach (var warning in topo.Warnings.Concat(placement.Warnings))
                builder.AppendLine(StringTable.GetString146() + warning);

            foreach (var warning in GetFailures().Warnings)
                builder.AppendLine(StringTable.GetString185() + warning);

            foreach (var error in GetFailures().Errors)
                builder.AppendLine(StringTable.GetString186() + error);

            // Headline: no toposolid, partial result with sector messages, or full success.
            var result = GetToposolids().Count == 0
                ? StringTable.GetString189()
                : sectors.Messages.Count > 0
                    ? StringTable.GetString188()
                    : StringTable.GetString187();

            var report = builder.ToString();
            // The stored log puts the headline first, then the report, then only the steps that
            // LogStep kept as slow.
            SetLastLog(result + Environment.NewLine + report + StringTable.GetString190() + string.Join(StringTable.GetString177(), timingMessages));
            try
            {
                // A failed log write with an IO or access error is ignored, so reporting never
                // stops the run; the stored last log stays available.
                var diagnosticLog = Path.Combine(AppPaths.Ensure(AppPaths.LogsFolder), StringTable.GetString191());
                var diagnosticStamp = DateTime.Now;
                File.WriteAllText(diagnosticLog, diagnosticStamp.ToString(StringTable.GetString192(), Invariant) + Environment.NewLine + GetLastLog());
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
            }

            // The dialog title marks a failed run when no toposolid exists; the full report and
            // last log are handed to the window next to the short lines.
            var lines = BuildReportLines();
            if (showReport && lines.Count > 0)
                ReportWindow.Show(Process.GetCurrentProcess().MainWindowHandle,
                    GetToposolids().Count == 0 ? StringTable.GetString189() : StringTable.GetString193(), lines, report, GetLastLog());
        }
    }
}
