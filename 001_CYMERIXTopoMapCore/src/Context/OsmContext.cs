/*
 * Holds building footprints and road lines as two settable lists, each starting empty until a
 * caller assigns one.
 */
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Buildings;

namespace CYMERIX.TopoMap.Core.Context
{
    public sealed class OsmContext
    {
        public IReadOnlyList<BuildingFootprint> Buildings { get; set; } = new List<BuildingFootprint>();
        public IReadOnlyList<RoadLine> Roads { get; set; } = new List<RoadLine>();
    }
}
