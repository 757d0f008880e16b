namespace CYMERIX.TopoMap.Core.Geo;

/// <summary>
/// Identifies how a typed coordinate pair is interpreted and how results are
/// presented.
/// </summary>
public enum CoordinateFormat
{
    /// <summary>
    /// UTM coordinates: Easting / Northing in metres.
    /// </summary>
    Utm = 0,

    /// <summary>
    /// WGS 84 geographic coordinates: Latitude, Longitude in degrees.
    /// </summary>
    LatLon = 1,

    /// <summary>
    /// WGS 84 geographic coordinates: Longitude, Latitude in degrees.
    /// </summary>
    LonLat = 2,
}
