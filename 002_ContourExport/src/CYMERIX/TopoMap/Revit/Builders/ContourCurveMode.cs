namespace CYMERIX.TopoMap.Revit.Builders;

/// <summary>
/// Curve geometry emitted for each contour.
/// </summary>
public enum ContourCurveMode
{
    /// <summary>
    /// One straight-segment curve through all points of the contour.
    /// </summary>
    Polyline,

    /// <summary>
    /// One smooth curve fitted through the contour points.
    /// </summary>
    Spline,

    /// <summary>
    /// Separate short segments instead of one joined curve.
    /// </summary>
    Segments,

    /// <summary>
    /// A polyline first, retried as a spline when the polyline is refused.
    /// </summary>
    Auto,
}
