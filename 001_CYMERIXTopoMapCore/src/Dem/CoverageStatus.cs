namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// How well the region's tile set covers the selected bounds.
/// </summary>
public enum CoverageStatus
{
    /// <summary>Every needed tile is available.</summary>
    Full = 0,
    /// <summary>Some tiles are available, some are missing.</summary>
    Partial = 1,
    /// <summary>No tiles available for this region.</summary>
    Outside = 2,
}
