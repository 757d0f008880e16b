using Autodesk.Revit.DB;

namespace ContourExport;

/// <summary>
/// Describes one contour layer: its name, whether it holds master contours, visibility, description
/// and the element behind it.
/// </summary>
internal sealed class ContourLayerInfo
{
    public string LayerName { get; set; }

    public bool IsMaster { get; set; }

    public bool IsHidden { get; set; }

    public string Description { get; set; }

    public ElementId LayerElementId { get; set; }
}
