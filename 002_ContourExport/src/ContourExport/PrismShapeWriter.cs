using Autodesk.Revit.DB;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Placement;

namespace ContourExport;

/// <summary>What <see cref="PrismShapeWriter"/> built, for the report.</summary>
internal sealed class BuildReport
{
    private bool committed;
    private int created;
    private int failedCount;
    private string? categoryName;
    private int estimatedHeightCount;
    private string? materialName;
    private bool categoryHidden;

    public bool GetCommitted() => committed;
    public void SetCommitted(bool value) => committed = value;
    public int GetCreated() => created;
    public void SetCreated(int value) => created = value;
    public int GetFailedCount() => failedCount;
    public void SetFailedCount(int value) => failedCount = value;
    public string? GetCategoryName() => categoryName;
    public void SetCategoryName(string value) => categoryName = value;
    /// <summary>Buildings whose height is an estimate; their comments say so.</summary>
    public int GetEstimatedHeightCount() => estimatedHeightCount;
    public void SetEstimatedHeightCount(int value) => estimatedHeightCount = value;
    public string? GetMaterialName() => materialName;
    public void SetMaterialName(string value) => materialName = value;
    /// <summary>The mass category is hidden in the active view, so the buildings do not show there.</summary>
    public bool GetCategoryHidden() => categoryHidden;
    public void SetCategoryHidden(bool value) => categoryHidden = value;
}

/// <summary>Writes building prisms as mass elements, in a transaction of their own.</summary>
internal static class PrismShapeWriter
{
    public const string MaterialName = "TopoMap - Edificio";

    public static BuildReport WriteBuildings(Document document, IReadOnlyList<BuildingPrism> prisms, ModelPlacement placement, FailurePreprocessor preprocessor)
    {
        var report = new BuildReport();
        if (prisms.Count == 0)
            return report;

        Category category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Mass);
        report.SetCategoryName(category.Name);
        report.SetMaterialName(MaterialName);
        report.SetCategoryHidden(document.ActiveView?.GetCategoryHidden(category.Id) ?? false);

        var shapes = new List<DirectShape>();
        var estimated = 0;
        var failed = 0;
        preprocessor.Label = "Buildings";
        using (var transaction = new Transaction(document, "CYMERIX TopoMap - Buildings"))
        {
            transaction.Start();
            preprocessor.ConfigureTransaction(transaction);
            var material = SubdivisionBuilder.EnsureMaterial(document, MaterialName, new Color(214, 208, 196));
            foreach (var prism in prisms)
            {
                try
                {
                    var z = UnitConverter.MetersToInternal(placement.ToLocal(0, 0, prism.Base).Z);
                    var loops = new[] { prism.Outer }.Concat(prism.Holes)
                        .Select(ring => SubdivisionBuilder.TryMaterializeAreaOf(document, ring, placement, z))
                        .ToList();
                    // A degenerate outline cannot be extruded; a degenerate hole is left out.
                    if (loops[0] == null)
                    {
                        failed++;
                        continue;
                    }

                    var solid = GeometryCreationUtilities.CreateExtrusionGeometry(loops.Where(loop => loop != null).ToList(),
                        XYZ.BasisZ, UnitConverter.MetersToInternal(prism.Height), new SolidOptions(material, ElementId.InvalidElementId));
                    var shape = DirectShape.CreateElement(document, category.Id);
                    shape.SetShape(new List<GeometryObject> { solid });
                    shape.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.Set(prism.Comment);
                    shapes.Add(shape);
                    if (prism.Source == HeightSource.Estimated)
                        estimated++;
                }
                catch (Exception exception) when (exception is Autodesk.Revit.Exceptions.ArgumentException or Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    failed++;
                }
            }

            report.SetCommitted(shapes.Count > 0 && transaction.Commit() == TransactionStatus.Committed);
        }
        preprocessor.Label = null;

        // Failure processing may delete shapes at commit, so only the ones still valid count.
        report.SetCreated(report.GetCommitted() ? shapes.Count(shape => shape.IsValidObject) : 0);
        report.SetFailedCount(failed);
        report.SetEstimatedHeightCount(report.GetCommitted() ? estimated : 0);
        return report;
    }
}
