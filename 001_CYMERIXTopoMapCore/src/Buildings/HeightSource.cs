using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Buildings;

/// <summary>
/// Source of a building's assigned height.
/// </summary>
public enum HeightSource
{
    /// <summary>OSM-declared height (<c>height=</c> or <c>building:height=</c>).</summary>
    Tagged = 0,
    /// <summary>Height derived from <c>building:levels</c>.</summary>
    Levels = 1,
    /// <summary>Height inferred from the building's <c>building=*</c> type.</summary>
    Estimated = 2,
}
