using Autodesk.Revit.DB;
using Localization;
using CYMERIX.TopoMap.Core.Geo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace ContourExport;

internal static class ToposolidBuilder
{
    public const string Label = "CYMERIX TopoMap - Toposolid";

    private static int batchSize = 8;

    public static int BatchSize
    {
        get => batchSize;
        set => batchSize = value;
    }

    /// <summary>
    /// Creates one toposolid per outline, grouping the outlines into transactions
    /// of BatchSize outlines each. A batch whose transaction fails as a whole
    /// is retried one outline at a time, so one bad outline never fails its neighbours.
    /// </summary>
    public static SubdivisionResult CreateToposolids(
        Document document,
        IReadOnlyList<PlanarOutline> outlines,
        ElementId toposolidTypeId,
        ElementId targetLevelId,
        FailurePreprocessor preprocessor,
        IProgress<int>? report = null)
    {
        SubdivisionResult result = new SubdivisionResult();
        result.Planned(outlines.Count);

        // A BatchSize of zero or less still gives batches of one outline, so the loop always
        // advances.
        int size = Math.Max(1, BatchSize);
        int offset = 0;

        while (offset < outlines.Count)
        {
            List<PlanarOutline> batch = outlines.Skip(offset).Take(size).ToList();

            // A batch whose transaction does not commit is re-run outline by
            // outline, which isolates the failing outline and lets the rest of
            // the outlines still be created.
            if (!TryCreateBatch(document, batch, outlines.Count, toposolidTypeId, targetLevelId, preprocessor, result)
                && batch.Count > 1)
            {
                // The return values of the single-outline retries are ignored; each retry records
                // its own messages and results.
                foreach (PlanarOutline cut in batch)
                    TryCreateBatch(document, [cut], outlines.Count, toposolidTypeId, targetLevelId, preprocessor, result);
            }

            // The reported count is capped at the total; with 10 outlines and size 8 the reports
            // are 8 and then 10 rather than 16.
            report?.Report(Math.Min(outlines.Count, offset + size));

            offset += size;
        }

        // The label is cleared so that later transactions using the same preprocessor do not carry
        // the last batch's names.
        preprocessor.Label = null;

        return result;
    }

    /// <summary>
    /// Creates every outline of the batch inside one transaction.
    /// Returns false when the transaction did not commit; for a batch of several
    /// outlines the errors it collected are then discarded so that the retry
    /// reports them per outline.
    /// </summary>
    private static bool TryCreateBatch(
        Document document,
        List<PlanarOutline> batch,
        int inputCount,
        ElementId toposolidTypeId,
        ElementId targetLevelId,
        FailurePreprocessor preprocessor,
        SubdivisionResult result)
    {
        bool single = batch.Count == 1;

        // Messages added from this offset onward belong to this batch and can be removed if it
        // fails.
        int errorOffset = result.Messages.Count;

        List<KeyValuePair<PlanarOutline, Toposolid>> viable =
            new List<KeyValuePair<PlanarOutline, Toposolid>>();

        Stopwatch timer = Stopwatch.StartNew();

        Transaction transaction = new Transaction(document, StringTable.GetString106());

        try
        {
            transaction.Start();

            // The label must be set before the transaction is configured and solids are created,
            // so any failures raised are attributed to the outlines of this batch.
            preprocessor.Label = inputCount > 1 ? StringTable.GetString108() + string.Join(StringTable.GetString103(), from item in batch select item.Name) : StringTable.GetString107();

            preprocessor.ConfigureTransaction(transaction);

            foreach (PlanarOutline cut in batch)
            {
                try
                {
                    CurveLoop? loop = CreateLoop(document, cut.OuterPoints);

                    if (loop is null)
                    {
                        result.Messages.Add((inputCount > 1 ? cut.Name + StringTable.GetString75() : string.Empty) + StringTable.GetString109());

                        continue;
                    }

                    IList<XYZ> triplets = cut.Points3D.Select(UnitConverter.ToXYZ).ToList();

                    Toposolid toposolid = Toposolid.Create(
                        document,
                        new List<CurveLoop> { loop },
                        triplets,
                        toposolidTypeId,
                        targetLevelId);

                    // Outline names are written and prefixed to messages only when there is more
                    // than one input outline.
                    if (inputCount > 1)
                        SetCommentParameter(toposolid, StringTable.GetString110() + cut.Name);

                    viable.Add(new KeyValuePair<PlanarOutline, Toposolid>(cut, toposolid));
                }
                catch (Exception caught) when (caught is Autodesk.Revit.Exceptions.ArgumentException or Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    result.Messages.Add((inputCount > 1 ? cut.Name + StringTable.GetString75() : string.Empty) + FirstLine(caught.Message));
                }
            }

            double build = timer.Elapsed.TotalSeconds;

            timer.Restart();

            // With no solid created, Commit is never called and the empty transaction is rolled
            // back; that case counts as committed, so no retry happens and any per-outline
            // messages remain.
            bool committed = viable.Count == 0 || transaction.Commit() == TransactionStatus.Committed;

            if (viable.Count == 0)
                transaction.RollBack();

            Action<string>? writeLog = TerrainBuilder.GetLogSink();

            if (writeLog is not null)
            {
                writeLog(string.Format(CultureInfo.InvariantCulture, StringTable.GetString111(),
                    string.Join(StringTable.GetString112(), from item in batch select item.Name),
                    batch.Sum(item => item.Points3D.Count),
                    build,
                    timer.Elapsed.TotalSeconds,
                    committed ? string.Empty : StringTable.GetString113()));
            }

            if (!committed)
            {
                if (single)
                    result.Messages.Add((inputCount > 1 ? batch[0].Name + StringTable.GetString75() : string.Empty) + StringTable.GetString114());

                else
                    result.Messages.RemoveRange(errorOffset, result.Messages.Count - errorOffset);

                return false;
            }
        }
        finally
        {
            transaction?.Dispose();
        }

        // Only the solids that survived a committed transaction are counted.
        foreach (KeyValuePair<PlanarOutline, Toposolid> pair in viable)
        {
            // A solid created in a committed transaction can still have been removed while the
            // failures were processed, so only elements that are still valid are recorded.
            if (pair.Value is { IsValidObject: true })
            {
                result.Toposolids.Add(pair.Value);
                result.Outlines.Add(pair.Key);
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the given text into the toposolid's Comments built-in parameter.
    /// Best effort: a parameter that is absent or read-only is simply skipped.
    /// </summary>
    private static void SetCommentParameter(Toposolid toposolid, string value)
    {
        Parameter comments = toposolid.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

        if (comments is { IsReadOnly: false })
            comments.Set(value);
    }

    private static string FirstLine(string text)
    {
        // Only the text before the first line break is kept, so each message stays on one line.
        int end = text.IndexOfAny(['\r', '\n']);

        return end < 0 ? text : text.Substring(0, end);
    }

    /// <summary>
    /// Builds a counter-clockwise CurveLoop from a closed boundary (model metres, Z 0).
    /// Returns null for degenerate polygons that cannot form a closed loop.
    /// </summary>
    private static CurveLoop? CreateLoop(
        Document document,
        IReadOnlyList<Point2D> boundary)
    {
        double tolerance = document.Application.ShortCurveTolerance * 2;

        // A negative signed area means clockwise order; reversing gives the counter-clockwise
        // loop.
        bool clockwise = PolygonMath.SignedArea(boundary) < 0;

        List<Point2D> ordered = clockwise
            ? boundary.Reverse().ToList()
            : boundary.ToList();

        List<XYZ> pts = new List<XYZ>();

        foreach (Point2D point in ordered)
        {
            XYZ xyz = new XYZ(UnitConverter.MetersToInternal(point.X), UnitConverter.MetersToInternal(point.Y), 0);

            // Points no farther than twice the short-curve tolerance from the last kept point are
            // dropped, so no segment is too short for Line.CreateBound.
            if (pts.Count == 0 || pts[^1].DistanceTo(xyz) > tolerance)
            {
                pts.Add(xyz);
            }
        }

        // A boundary that repeats its first point at the end would form a zero-length closing
        // edge, so that duplicate is removed here and the loop is closed by the modulo below.
        if (pts.Count > 1 && pts[^1].DistanceTo(pts[0]) <= tolerance)
        {
            pts.RemoveAt(pts.Count - 1);
        }

        // After deduplication fewer than three distinct points cannot enclose an area.
        if (pts.Count < 3)
            return null;

        CurveLoop loop = new CurveLoop();

        for (int index = 0; index < pts.Count; index++)
        {
            // The last edge wraps from the final point back to the first; with four points the
            // edges are 0-1, 1-2, 2-3 and 3-0.
            loop.Append(Line.CreateBound(pts[index], pts[(index + 1) % pts.Count]));
        }

        return loop;
    }
}
