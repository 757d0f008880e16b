// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
using Autodesk.Revit.DB;
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.Creation;

public class Document
{
    readonly DB.Document doc;
    internal Document(DB.Document document) => doc = document;

    public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane) =>
        sketchPlane.Plane.Holds(geometryCurve)
            ? doc.Add(new ModelCurve(doc, geometryCurve))
            : throw Arg("The curve does not lie in the sketch plane.");

    public Group NewGroup(ICollection<ElementId> elementIds)
    {
        if (elementIds.Count == 0 || elementIds.Any(id => doc.GetElement(id) == null))
            throw Arg("The group needs existing elements.");
        var type = doc.Add(new GroupType(doc));
        type.Name = "Group " + type.Id.Value;
        return doc.Add(new Group(doc, type));
    }
}
