using Autodesk.Revit.DB;

namespace ContourExport;

/// <summary>
/// What setting the contours on a toposolid type came to: the type's name, whether it was newly
/// made, whether the contour ranges read back as set, the error if any, and the type to build with.
/// </summary>
internal sealed class ContourLayerInfo
{
    public string TypeName { get; set; }

    public bool TypeCreated { get; set; }

    public bool ContoursVerified { get; set; }

    public string Error { get; set; }

    public ElementId TypeId { get; set; }
}
