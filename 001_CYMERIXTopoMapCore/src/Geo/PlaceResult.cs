using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// One geocoded place or area, with the viewport to show for it.
    /// </summary>
    public sealed class PlaceResult
    {
        /// <summary>
        /// The values are stored without checks; null arguments are kept as given.
        /// </summary>
        public PlaceResult(string name, GeoPoint location, GeoBounds extent)
        {
            Name = name;
            Location = location;
            Extent = extent;
        }

        /// <summary>Display name, e.g. “Καλύβια, Αττική”.</summary>
        public string Name { get; }
        /// <summary>Representative point.</summary>
        public GeoPoint Location { get; }
        /// <summary>Viewport to show when jumping here.</summary>
        public GeoBounds Extent { get; }
    }
}
