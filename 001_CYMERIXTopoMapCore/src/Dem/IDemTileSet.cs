using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// A supported region's own tile set + its tile address convention (strategy).
/// </summary>
public interface IDemTileSet
{
    /// <summary>
    /// Data provider name.
    /// </summary>
    string Provider { get; }

    /// <summary>
    /// Returns the tile URIs covering the given bounds.
    /// </summary>
    IEnumerable<Uri> TilesFor(GeoBounds bounds);
}
