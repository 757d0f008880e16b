using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Context;

/// <summary>
/// Broad classification of a contextual way.
/// </summary>
public enum RoadKind
{
    /// <summary>Vehicular way.</summary>
    Carriageway = 0,
    /// <summary>Pedestrian way.</summary>
    Walkway = 1,
}

/// <summary>
/// Source of a context way's assigned GROSS width.
/// </summary>
public enum WidthSource
{
    /// <summary>OSM-declared <c>width=*</c>.</summary>
    Tagged = 0,
    /// <summary>Derived from <c>lanes=*</c>.</summary>
    Lanes = 1,
    /// <summary>Estimated from the class default.</summary>
    Estimated = 2,
}
