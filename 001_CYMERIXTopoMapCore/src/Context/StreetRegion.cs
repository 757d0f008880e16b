using System.Collections.Generic;
using System.Linq;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Context
{
    /// <summary>
    /// The road layout as the topomap should draw it: carriageways and footways as area geometry in the same metre space
    /// as the rest of the context (north = +y, matching the buildings).
    /// </summary>
    public sealed class StreetLayout
    {
        // The carriageways — metres, north = +y, holes kept.
        public List<StreetRegion> Roads { get; set; } = new List<StreetRegion>();
        // The footways.
        public List<StreetRegion> Sidewalks { get; set; } = new List<StreetRegion>();

        /// <summary>
        /// Sums the stored Area of each region; nothing here recomputes it from the outline.
        /// </summary>
        public double RoadArea => Roads.Sum(b => b.Area);
        public double SidewalkArea => Sidewalks.Sum(b => b.Area);

        // Account of the sheet: how much of the road network had to be estimated.
        public int RoadCount { get; set; }
        /// <summary>
        /// Out of RoadCount, the roads whose width came from data rather than a typical value.
        /// </summary>
        public int RoadsWithWidth { get; set; }
        public int MappedWalkways { get; set; }
    }

    /// <summary>One area of the layout: its outline, its holes and its area.</summary>
    public sealed class StreetRegion
    {
        public List<Point2D> Outer { get; set; }
        /// <summary>
        /// Rings inside Outer, in the same metre space, north = +y.
        /// </summary>
        public List<List<Point2D>> Holes { get; set; } = new List<List<Point2D>>();
        /// <summary>
        /// Set by whoever builds the region; holes are expected to be already subtracted.
        /// </summary>
        public double Area { get; set; }
    }
}
