using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ContourExport;
using CYMERIX.TopoMap.UI;
using CYMERIX.TopoMap.UI.Creation;

namespace CYMERIX.TopoMap.Revit.Commands;

/// <summary>
/// The ribbon button: opens the TopoMap window on the active project and builds the terrain the
/// user confirms.
/// </summary>
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CreateTopoCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        Document document = commandData.Application.ActiveUIDocument.Document;
        List<Level> levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().ToList();
        // Toposolids need a project and a level to stand on.
        if (document.IsFamilyDocument || levels.Count == 0)
        {
            message = "TopoMap works in a project document with at least one level.";
            TaskDialog.Show(TerrainBuilder.CreateTopographyCaption, message);
            return Result.Failed;
        }

        try
        {
            var context = new RevitContext
            {
                ToposolidTypes = new FilteredElementCollector(document).OfClass(typeof(ToposolidType))
                    .Select(type => new NamedItem(type.Id.Value, type.Name)).ToList(),
                Levels = levels.Select(level => new NamedItem(level.Id.Value, level.Name)).ToList(),
                // The level nearest elevation zero, as the self-test picks it.
                DefaultLevelId = levels.OrderBy(level => Math.Abs(level.Elevation)).First().Id.Value,
                Coordinates = SharedCoordinates.ReadSharedCoordinates(document),
            };
            return ShowAndBuild(document, context) ? Result.Succeeded : Result.Cancelled;
        }
        catch (Exception exception)
        {
            message = exception.Message;
            TaskDialog.Show(TerrainBuilder.CreateTopographyCaption, exception.ToString());
            return Result.Failed;
        }
    }

    private static bool ShowAndBuild(Document document, RevitContext context)
    {
        var window = new TopoMapWindow(context);
        if (window.ShowDialog() != true || window.Result == null || window.Options == null)
            return false;

        TerrainBuilder.BuildTopography(document, window.Result, window.Options);
        return true;
    }
}
