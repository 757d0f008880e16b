/*
 * Turns each contour into Revit model curves inside one transaction, trying a whole curve first
 * and falling back to straight segments. After commit it checks which whole curves survived and
 * redraws the rest as segments in a second transaction. Each source elevation gets one shared
 * horizontal sketch plane, and master or minor contours get the matching line style. All segment
 * drawing shares a single line budget. Ids that still resolve to model curves are counted and
 * recorded, and on request they are gathered into a uniquely named group in a third transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Localization;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.Revit.Builders;

namespace ContourExport;

internal static partial class ContourBuilder
{
    public const string ProjectTitle = "CYMERIX TopoMap - Curvas de nivel";

    public const string ContourLayerName = "MAZ_CurvasNivel";

    /// <summary>
    /// Floor for the point-merging tolerance: a point nearer than the tolerance to the last kept
    /// point is dropped.
    /// </summary>
    private const double MinPointSpacingMeters = 0.01;

    /// <summary>
    /// A contour whose drawn length falls below this is skipped rather than drawn.
    /// </summary>
    private const double MinSpanMeters = 0.05;

    /// <summary>
    /// Total number of straight segment lines that all contours together may use in one run; whole
    /// curves do not draw on it.
    /// </summary>
    public const int CurveBudget = 15000;

    /// <summary>
    /// Applied only before drawing segments, never to whole curves.
    /// </summary>
    private const double SimplifyToleranceMeters = 0.02;

    public static BuildResult BuildContours(Document document, IReadOnlyList<ContourLine> contours, ModelPlacement placement, ContourBuildOptions options, FailurePreprocessor preprocessor)
    {
        BuildResult result = new BuildResult();
        // Twice Revit's short curve tolerance keeps consecutive points far enough apart to form
        // valid lines, with 0.01 m as a floor.
        double tolerance = Math.Max(document.Application.ShortCurveTolerance * 2.0, UnitConverter.MetersToInternal(MinPointSpacingMeters));
        // Spline points are thinned to at least the option's spacing, but never more finely than
        // the plain tolerance.
        double splineTolerance = Math.Max(tolerance, UnitConverter.MetersToInternal(options.SplineMinSpacingMeters));
        double minSpan = UnitConverter.MetersToInternal(MinSpanMeters);
        // Keyed by the contour's source elevation, so every contour at the same level shares one
        // plane.
        Dictionary<double, SketchPlane> sketchPlanes = new Dictionary<double, SketchPlane>();
        // Maps a contour index to the ids drawn for it: one id for a whole curve, several for
        // segments.
        Dictionary<int, List<ElementId>> contourCurves = new Dictionary<int, List<ElementId>>();
        // Holds the indices that got a single whole curve; only these are rechecked after commit.
        List<int> curveIndices = new List<int>();
        GraphicsStyle masterStyle;
        GraphicsStyle minorStyle;
        int remainingLineBudget = CurveBudget;
        preprocessor.Label = StringTable.GetString82();
        // DeleteFailing stays on for both curve transactions and is turned off again before
        // grouping.
        preprocessor.DeleteFailing = true;
        using (Transaction transaction = new Transaction(document, StringTable.GetString83()))
        {
            transaction.Start();
            preprocessor.ConfigureTransaction(transaction);
            masterStyle = LineStyleFactory.GetOrCreateLineStyle(document, StringTable.GetString84(), options.MasterLineWeight, new Color(0, 0, 0), out bool masterCreated);
            minorStyle = LineStyleFactory.GetOrCreateLineStyle(document, StringTable.GetString85(), options.MinorLineWeight, new Color(128, 128, 128), out bool minorCreated);
            // Only styles made during this run are reported back.
            if (masterCreated)
            {
                result.CreatedStyleNames.Add(StringTable.GetString84());
            }
            if (minorCreated)
            {
                result.CreatedStyleNames.Add(StringTable.GetString85());
            }
            for (int i = 0; i < contours.Count; i++)
            {
                ContourLine contour = contours[i];
                double elevation = GetModelElevation(contour, placement);
                GraphicsStyle lineStyle = contour.IsMaster ? masterStyle : minorStyle;
                SketchPlane sketchPlane = GetSketchPlane(document, sketchPlanes, contour.Elevation, elevation);
                // Segments mode skips the whole-curve attempts entirely.
                if (options.Mode != ContourCurveMode.Segments)
                {
                    // Spline mode uses the coarser spline tolerance; every other non-segment mode
                    // draws a degree-1 NURBS polyline through the finer-spaced points.
                    List<XYZ> curvePoints = ToModelPoints(contour, placement, elevation, (options.Mode == ContourCurveMode.Spline) ? splineTolerance : tolerance);
                    // A closed curve needs at least three points and an open one two, and a path
                    // shorter than minSpan is not attempted.
                    if (curvePoints.Count >= (contour.IsClosed ? 3 : 2) && GetLength(curvePoints, contour.IsClosed) >= minSpan && TryCreateCurve(document, curvePoints, contour.IsClosed, options.Mode, sketchPlane, lineStyle, out ElementId curveId))
                    {
                        contourCurves[i] = new List<ElementId> { curveId };
                        curveIndices.Add(i);
                        continue;
                    }
                    // Auto mode tries the polyline first, then a spline with the coarser spacing,
                    // and only then falls back to segments.
                    if (options.Mode == ContourCurveMode.Auto)
                    {
                        List<XYZ> splinePoints = ToModelPoints(contour, placement, elevation, splineTolerance);
                        if (splinePoints.Count >= (contour.IsClosed ? 3 : 2) && GetLength(splinePoints, contour.IsClosed) >= minSpan && TryCreateCurve(document, splinePoints, contour.IsClosed, ContourCurveMode.Spline, sketchPlane, lineStyle, out ElementId splineId))
                        {
                            contourCurves[i] = new List<ElementId> { splineId };
                            curveIndices.Add(i);
                            continue;
                        }
                    }
                }
                // Segments are rebuilt from the fine-tolerance points, even when an earlier spline
                // attempt used coarser ones.
                List<XYZ> segmentPoints = ToModelPoints(contour, placement, elevation, tolerance);
                if (segmentPoints.Count < (contour.IsClosed ? 3 : 2) || GetLength(segmentPoints, contour.IsClosed) < minSpan)
                {
                    // Skipped means too few distinct points or too short a path, which is kept
                    // apart from FailedCount.
                    result.SkippedCount++;
                    continue;
                }
                List<ElementId> segmentIds = CreateSegments(document, segmentPoints, contour.IsClosed, sketchPlane, lineStyle, ref remainingLineBudget);
                if (segmentIds == null)
                {
                    // CreateSegments returns null only from its budget check, so this contour
                    // failed because the line budget ran out, and nothing was drawn for it.
                    result.FailedCount++;
                    continue;
                }
                // A contour counts as a fallback only when a whole curve was wanted.
                if (options.Mode != ContourCurveMode.Segments)
                {
                    result.SegmentFallbackCount++;
                }
                contourCurves[i] = segmentIds;
            }
            // Any status other than Committed leaves this false, and both the fallback pass and
            // grouping are then skipped.
            result.Committed = transaction.Commit() == TransactionStatus.Committed;
        }
        if (result.Committed)
        {
            // A whole curve that no longer resolves to a ModelCurve after commit did not survive
            // the commit; GetElement then yields null and the is test fails.
            List<int> fallbackIndices = curveIndices.Where(index => !(document.GetElement(contourCurves[index][0]) is ModelCurve)).ToList();
            if (fallbackIndices.Count > 0)
            {
                preprocessor.Label = StringTable.GetString86();
                using (Transaction fallbackTransaction = new Transaction(document, StringTable.GetString87()))
                {
                    fallbackTransaction.Start();
                    preprocessor.ConfigureTransaction(fallbackTransaction);
                    foreach (int index in fallbackIndices)
                    {
                        ContourLine contour = contours[index];
                        double elevation = GetModelElevation(contour, placement);
                        List<XYZ> points = ToModelPoints(contour, placement, elevation, tolerance);
                        // This path has no minimum-length check; too few points produce an empty
                        // list, which leaves the contour with no ids.
                        List<ElementId> segmentIds = ((points.Count >= (contour.IsClosed ? 3 : 2)) ? CreateSegments(document, points, contour.IsClosed, GetSketchPlane(document, sketchPlanes, contour.Elevation, elevation), contour.IsMaster ? masterStyle : minorStyle, ref remainingLineBudget) : new List<ElementId>());
                        if (segmentIds == null)
                        {
                            result.FailedCount++;
                            segmentIds = new List<ElementId>();
                        }
                        contourCurves[index] = segmentIds;
                    }
                    // SegmentFallbackCount grows only when this commit succeeds, and then by the
                    // number of rechecked contours.
                    if (fallbackTransaction.Commit() == TransactionStatus.Committed)
                    {
                        result.SegmentFallbackCount += fallbackIndices.Count;
                    }
                }
            }
        }
        preprocessor.DeleteFailing = false;
        List<ElementId> curveIds = new List<ElementId>();
        foreach (List<ElementId> value in contourCurves.Values)
        {
            // Only ids that still resolve to model curves are kept, and a contour adds to
            // ContoursWithCurves if at least one of its ids does.
            List<ElementId> modelCurveIds = value.Where(id => document.GetElement(id) is ModelCurve).ToList();
            if (modelCurveIds.Count > 0)
            {
                result.ContoursWithCurves++;
            }
            curveIds.AddRange(modelCurveIds);
        }
        // Counts every id drawn, whatever became of its element at commit.
        result.TotalCurveCount = contourCurves.Values.Sum(ids => ids.Count);
        // This stays zero unless the main transaction committed, even when some ids still resolve.
        result.CreatedCurveCount = result.Committed ? curveIds.Count : 0;
        if (result.Committed)
        {
            result.GroupedElementIds.AddRange(curveIds);
        }
        result.SketchPlaneCount = sketchPlanes.Count;
        // Grouping runs only after a committed build, only with at least one surviving curve, and
        // only when the options ask for it.
        if (result.Committed && options.Group && curveIds.Count > 0)
        {
            preprocessor.Label = StringTable.GetString88();
            using (Transaction groupTransaction = new Transaction(document, StringTable.GetString89()))
            {
                groupTransaction.Start();
                preprocessor.ConfigureTransaction(groupTransaction);
                Group group = document.Create.NewGroup(curveIds);
                // The group type is renamed in the same transaction, so a failed commit reports no
                // name and sets GroupFailed.
                string groupName = GetUniqueGroupName(document);
                group.GroupType.Name = groupName;
                if (groupTransaction.Commit() == TransactionStatus.Committed)
                {
                    result.GroupName = groupName;
                }
                else
                {
                    result.GroupFailed = true;
                }
            }
        }
        preprocessor.Label = null;
        return result;
    }

    /// <summary>
    /// Sends only the elevation through the placement, at the local origin, and keeps the resulting
    /// Z converted to model units.
    /// </summary>
    private static double GetModelElevation(ContourLine contour, ModelPlacement placement)
    {
        return UnitConverter.MetersToInternal(placement.ToLocal(0.0, 0.0, contour.Elevation).Z);
    }

    /// <summary>
    /// The first time a source elevation is seen, this creates a plane with a +Z normal through the
    /// model elevation; later calls reuse it, and the reported plane count comes from this cache.
    /// </summary>
    private static SketchPlane GetSketchPlane(Document document, Dictionary<double, SketchPlane> sketchPlanes, double elevation, double modelElevation)
    {
        if (!sketchPlanes.TryGetValue(elevation, out SketchPlane sketchPlane))
        {
            sketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0.0, 0.0, modelElevation)));
            sketchPlanes.Add(elevation, sketchPlane);
        }
        return sketchPlane;
    }

    private static List<XYZ> ToModelPoints(ContourLine contour, ModelPlacement placement, double modelElevation, double tolerance)
    {
        List<XYZ> list = new List<XYZ>(contour.Points.Count);
        int last = contour.Points.Count - 1;
        for (int index = 0; index <= last; index++)
        {
            Point2D local = placement.ToLocal(contour.Points[index]);
            XYZ point = new XYZ(UnitConverter.MetersToInternal(local.X), UnitConverter.MetersToInternal(local.Y), modelElevation);
            // A point is kept only if it lies farther than the tolerance from the last kept one.
            // For example, with a tolerance of 0.05, x values of 0, 0.03 and 0.1 keep 0 and 0.1.
            if (list.Count == 0 || list[list.Count - 1].DistanceTo(point) > tolerance)
            {
                list.Add(point);
            }
            else if (index == last && !contour.IsClosed && list.Count > 1)
            {
                // On an open contour, a final point that is too close replaces the last kept point
                // so the true endpoint survives; if only one point was kept, the final point is
                // dropped.
                list[list.Count - 1] = point;
            }
        }
        // A closed contour's repeated closing point is dropped, because the curve and segment code
        // add closure themselves.
        if (contour.IsClosed && list.Count > 1 && list[list.Count - 1].DistanceTo(list[0]) <= tolerance)
        {
            list.RemoveAt(list.Count - 1);
        }
        return list;
    }

    /// <summary>
    /// Sums the distances between consecutive points; a closed path with three or more points also
    /// adds the edge back to the start.
    /// </summary>
    private static double GetLength(List<XYZ> list, bool isClosed)
    {
        double length = 0.0;
        for (int i = 1; i < list.Count; i++)
        {
            length += list[i - 1].DistanceTo(list[i]);
        }
        if (isClosed && list.Count > 2)
        {
            length += list[list.Count - 1].DistanceTo(list[0]);
        }
        return length;
    }

    /// <summary>
    /// Only Revit argument and invalid-operation exceptions are caught, returning false with
    /// InvalidElementId so the caller moves to its next option; any other exception propagates.
    /// </summary>
    private static bool TryCreateCurve(Document document, List<XYZ> points, bool isClosed, ContourCurveMode mode, SketchPlane sketchPlane, GraphicsStyle lineStyle, out ElementId elementId)
    {
        elementId = ElementId.InvalidElementId;
        try
        {
            // Only Spline mode builds a Hermite spline; every other mode builds the polyline.
            Curve curve = ((mode == ContourCurveMode.Spline) ? HermiteSpline.Create(points, isClosed) : CreatePolyline(points, isClosed));
            ModelCurve modelCurve = document.Create.NewModelCurve(curve, sketchPlane);
            modelCurve.LineStyle = lineStyle;
            elementId = modelCurve.Id;
            return true;
        }
        catch (Autodesk.Revit.Exceptions.ArgumentException)
        {
            return false;
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            return false;
        }
    }

    /// <summary>
    /// Builds a single degree-1 NURBS through the points, placing a knot at each point's normalized
    /// arc length, so one curve element holds all the straight spans.
    /// </summary>
    private static Curve CreatePolyline(List<XYZ> points, bool isClosed)
    {
        List<XYZ> list = new List<XYZ>(points);
        if (isClosed)
        {
            // A closed path repeats its first point at the end.
            list.Add(points[0]);
        }
        double[] distances = new double[list.Count];
        for (int i = 1; i < list.Count; i++)
        {
            distances[i] = distances[i - 1] + list[i - 1].DistanceTo(list[i]);
        }
        double totalLength = distances[list.Count - 1];
        // The leading 0 and trailing 1, together with the first and last normalized distances,
        // double the end knots and clamp the curve to its endpoints. For example, distances 0, 3
        // and 4 give knots 0, 0, 0.75, 1, 1 for three points.
        List<double> knots = new List<double>(list.Count + 2) { 0.0 };
        for (int j = 0; j < list.Count; j++)
        {
            knots.Add(distances[j] / totalLength);
        }
        knots.Add(1.0);
        return NurbSpline.CreateCurve(1, knots, list);
    }

    /// <summary>
    /// Simplifies first, then checks the remaining budget, and only then draws; it returns null
    /// without drawing anything when the needed lines exceed the budget.
    /// </summary>
    private static List<ElementId> CreateSegments(Document document, List<XYZ> points, bool isClosed, SketchPlane sketchPlane, GraphicsStyle lineStyle, ref int remainingLineBudget)
    {
        double elevation = points[0].Z;
        // Simplification works in plan only; each point gets back the first point's Z, which is
        // shared by every point of one contour.
        List<XYZ> list = ContourSimplifier.DouglasPeucker(points.Select(point => new Point2D(point.X, point.Y)).ToList(), isClosed, UnitConverter.MetersToInternal(SimplifyToleranceMeters))
            .Select(point => new XYZ(point.X, point.Y, elevation))
            .ToList();
        // If simplifying leaves too few points to form a path, the unsimplified points are used
        // instead.
        if (list.Count < (isClosed ? 3 : 2))
        {
            list = points;
        }
        // A closed path needs one line per point and an open path one fewer; for example, five
        // points need five lines when closed and four when open.
        int lineCount = (isClosed ? list.Count : (list.Count - 1));
        if (lineCount > remainingLineBudget)
        {
            return null;
        }
        remainingLineBudget -= lineCount;
        return CreateSegments(document, list, isClosed, sketchPlane, lineStyle);
    }

    /// <summary>
    /// Draws one bound line per span with the given style; the modulo index joins a closed path's
    /// last point back to its first.
    /// </summary>
    private static List<ElementId> CreateSegments(Document document, List<XYZ> points, bool isClosed, SketchPlane sketchPlane, GraphicsStyle lineStyle)
    {
        List<ElementId> list = new List<ElementId>();
        for (int i = 0; i < (isClosed ? points.Count : (points.Count - 1)); i++)
        {
            ModelCurve modelCurve = document.Create.NewModelCurve(Line.CreateBound(points[i], points[(i + 1) % points.Count]), sketchPlane);
            modelCurve.LineStyle = lineStyle;
            list.Add(modelCurve.Id);
        }
        return list;
    }

    /// <summary>
    /// Collects every group type name in the document and returns the base name if it is free;
    /// otherwise it returns the first counter-suffixed name, starting at 2, that no type uses.
    /// </summary>
    private static string GetUniqueGroupName(Document document)
    {
        HashSet<string> existingNames = new HashSet<string>(new FilteredElementCollector(document).OfClass(typeof(GroupType)).Select(element => element.Name));
        if (!existingNames.Contains(StringTable.GetString90()))
        {
            return StringTable.GetString90();
        }
        int i = 2;
        while (true)
        {
            string text = StringTable.GetString91() + i.ToString();
            if (!existingNames.Contains(text))
            {
                return text;
            }
            i++;
        }
    }
}
