namespace CYMERIX.TopoMap.Core.Licensing;

/// <summary>
/// Display currencies available for Pro plan pricing.
/// </summary>
public enum Currency
{
    /// <summary>
    /// Peruvian Sol.
    /// </summary>
    PEN = 0,
    /// <summary>
    /// US Dollar.
    /// </summary>
    USD = 1
}
