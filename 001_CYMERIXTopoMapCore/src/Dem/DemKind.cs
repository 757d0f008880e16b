namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Distinguishes surface elevation (DSM) from terrain elevation (DTM).
/// </summary>
public enum DemKind
{
    /// <summary>Digital Surface Model: elevation including buildings and vegetation.</summary>
    Dsm = 0,
    /// <summary>Digital Terrain Model: bare-earth elevation.</summary>
    Dtm = 1,
}
