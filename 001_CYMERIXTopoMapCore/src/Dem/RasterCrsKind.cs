namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Classifies a decoded raster's coordinate reference system into geographic (EPSG:4326)
/// or UTM (EPSG:326xx/327xx) families.
/// </summary>
public enum RasterCrsKind
{
    /// <summary>Geographic coordinate system (EPSG:4326, WGS 84 lat/lon).</summary>
    Geographic = 0,
    
    /// <summary>Projected UTM coordinate system (EPSG:326xx North or EPSG:327xx South).</summary>
    Utm = 1,
}
