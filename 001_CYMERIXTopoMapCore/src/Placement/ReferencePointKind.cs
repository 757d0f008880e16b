namespace CYMERIX.TopoMap.Core.Placement;

/// <summary>
/// The five anchor choices the mesh sits on.
/// </summary>
public enum ReferencePointKind
{
    /// <summary>
    /// Geometric center of the bounds.
    /// </summary>
    Center = 0,
    
    /// <summary>
    /// South-west corner.
    /// </summary>
    SouthWest = 1,
    
    /// <summary>
    /// South-east corner.
    /// </summary>
    SouthEast = 2,
    
    /// <summary>
    /// North-west corner.
    /// </summary>
    NorthWest = 3,
    
    /// <summary>
    /// North-east corner.
    /// </summary>
    NorthEast = 4,
}
