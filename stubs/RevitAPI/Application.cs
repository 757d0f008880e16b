// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices;

// The host makes one with `new Application()`.
public class Application
{
    public double ShortCurveTolerance => Curve.Tol;
    public string DefaultProjectTemplate { get; set; } = "";

    // A new project holds Level 1 (elevation 0) and one ToposolidType; a template's content is not read.
    public Document NewProjectDocument(UnitSystem unitSystem) => new(this);
    public Document NewProjectDocument(string templateFileName) => new(this);
}
