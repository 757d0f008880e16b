/*
 * Finds or creates a named subcategory under the model Lines category and returns its projection
 * graphics style, which the contour builder assigns to each curve it draws.
 */
using Autodesk.Revit.DB;

namespace ContourExport;

internal static class LineStyleFactory
{
    public const string MasterSubCategoryName = "MAZ_CurvaNivel_Maestra";

    public const string MinorSubCategoryName = "MAZ_CurvaNivel_Secundaria";

    public static GraphicsStyle GetOrCreateLineStyle(Document document, string name, int lineWeight, Color color, out bool created)
    {
        Category category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
        created = false;
        Category subCategory = (category.SubCategories.Contains(name) ? category.SubCategories.get_Item(name) : null);
        // Colour and weight are set only on a new subcategory; an existing one keeps its current
        // settings, and created stays false.
        if (subCategory == null)
        {
            subCategory = document.Settings.Categories.NewSubcategory(category, name);
            subCategory.LineColor = color;
            subCategory.SetLineWeight(lineWeight, GraphicsStyleType.Projection);
            created = true;
        }
        return subCategory.GetGraphicsStyle(GraphicsStyleType.Projection);
    }
}
