namespace CYMERIX.TopoMap.Core.Placement;

/// <summary>
/// How mesh Z is derived from the source elevations + export scale.
/// </summary>
public enum ElevationMode
{
    /// <summary>
    /// Z is the real elevation.
    /// </summary>
    Real = 0,

    /// <summary>
    /// Z is local_elevation - tile_minimum.
    /// </summary>
    SubtractMinimum = 1,

    /// <summary>
    /// Z is elevation minus a selected reference elevation.
    /// </summary>
    SubtractReference = 2,

    /// <summary>
    /// Z is relative to shared global minimum, keeping tile junctions aligned.
    /// </summary>
    ProjectShared = 3,
}
