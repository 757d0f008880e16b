/*
 * Builds or reuses a toposolid type whose contour settings hold one minor and one major range over
 * the requested elevation band, and reports the outcome in a ContourLayerInfo. Elevations are
 * converted from meters and widened outward to whole major steps. One transaction then finds or
 * duplicates the named type and rewrites its ranges. The failure preprocessor's label is cleared
 * on every return after it is set. After commit, the ranges are read back, and only a verified
 * result points TypeId at the new type.
 */
using Autodesk.Revit.DB;
using Localization;
using System.Collections.Generic;
using System.Globalization;

namespace ContourExport;

internal static partial class ContourBuilder
{
    public const string MapTitle = "CYMERIX TopoMap - Curvas del Toposolid";

    public static ContourLayerInfo CreateContours(
        Document document,
        ElementId toposolidTypeId,
        double intervalMeters,
        int majorStepRatio,
        double minElevationMeters,
        double maxElevationMeters,
        FailurePreprocessor failurePreprocessor)
    {
        ContourLayerInfo result = new();
        result.TypeId = toposolidTypeId;
        ToposolidType baseType = (ToposolidType)document.GetElement(toposolidTypeId);
        string typeName = string.Format(CultureInfo.InvariantCulture, StringTable.GetString92(), baseType.Name, intervalMeters, intervalMeters * majorStepRatio);
        result.TypeName = typeName;

        double minimumStepFeet = UnitConverter.MetersToInternal(intervalMeters);
        // Math.Max stops a zero or negative ratio from giving a zero major step, so the major step
        // then equals the minor step.
        double majorStepFeet = minimumStepFeet * Math.Max(1, majorStepRatio);
        // Example with 1 m minor and 5 m major steps, in meter terms: 12.3 floors to 10, and 23.1
        // ceils to 25, plus one extra step gives 30.
        double minimumFeet = Math.Floor(UnitConverter.MetersToInternal(minElevationMeters) / majorStepFeet) * majorStepFeet;
        double maximumFeet = Math.Ceiling(UnitConverter.MetersToInternal(maxElevationMeters) / majorStepFeet) * majorStepFeet + majorStepFeet;

        ToposolidType? target = null;
        failurePreprocessor.Label = StringTable.GetString93();
        using Transaction transaction = new(document, StringTable.GetString94());
        transaction.Start();
        failurePreprocessor.ConfigureTransaction(transaction);
        try
        {
            // A type with the same generated name is reused, so repeated runs with equal settings
            // do not create duplicates and TypeCreated stays false.
            target = new FilteredElementCollector(document)
                .OfClass(typeof(ToposolidType))
                .Cast<ToposolidType>()
                .FirstOrDefault(type => type.Name == typeName);

            if (target is null)
            {
                target = (ToposolidType)baseType.Duplicate(typeName);
                result.TypeCreated = true;
            }

            ContourSetting contourSetting = target.GetContourSetting();
            // The items are copied with ToList before removal, and clearing them leaves only the
            // ranges added below.
            foreach (ContourSettingItem item in contourSetting.GetContourSettingItems().ToList())
            {
                contourSetting.RemoveItem(item);
            }

            ElementId minorCategory = Category.GetCategory(document, BuiltInCategory.OST_SecondaryTopographyContours).Id;
            ElementId majorCategory = Category.GetCategory(document, BuiltInCategory.OST_PrimaryTopographyContours).Id;
            // An interval of zero or less leaves the contour settings empty.
            if (intervalMeters > 0)
            {
                contourSetting.AddContourRange(minimumFeet, maximumFeet, minimumStepFeet, minorCategory);
                contourSetting.AddContourRange(minimumFeet, maximumFeet, majorStepFeet, majorCategory);
            }

            target.SetContourSetting(contourSetting);
        }
        catch (Exception ex) when (ex is Autodesk.Revit.Exceptions.ArgumentException or Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            result.Error = ex.Message;
            transaction.RollBack();
            failurePreprocessor.Label = null;
            return result;
        }

        // A commit that does not succeed leaves TypeId on the base type.
        if (transaction.Commit() != TransactionStatus.Committed)
        {
            result.Error = StringTable.GetString95();
            failurePreprocessor.Label = null;
            return result;
        }

        IList<ContourSettingItem> items = target.GetContourSetting().GetContourSettingItems();
        // Steps are compared with a 1e-6 foot tolerance. Without contours, success means no items
        // remain.
        result.ContoursVerified = intervalMeters > 0
            ? items.Any(item => Math.Abs(item.Step - minimumStepFeet) < 0.000001)
              && items.Any(item => Math.Abs(item.Step - majorStepFeet) < 0.000001)
            : items.Count == 0;

        // If the check fails, TypeId stays on the base type even though Error is not set.
        if (result.ContoursVerified)
        {
            result.TypeId = target.Id;
        }

        failurePreprocessor.Label = null;
        return result;
    }
}
