/*
 * Reads an elevation grid from a file and captures its geographic extent, a fixed default UTM zone
 * and its ground resolution once, in the private constructor, so later calls reuse them without
 * reading the file again. Estimate projects that extent into the zone as a UTM envelope and passes
 * it with a cell size to GridEstimator.
 */
using System;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Pipeline
{
    public sealed class DemPreview
    {
        private DemPreview(string path, ElevationGrid grid)
        {
            this.path = path;
            this.grid = grid;
            this.area = TopoPipeline.ExtentOf(grid);
            this.zone = Area.DefaultUtmZone;
            this.resolutionMeters = TopoPipeline.ResolutionMetersOf(grid);
        }
        public string Path { get => this.path; }
        private readonly string path;

        public ElevationGrid Grid { get => this.grid; }
        private readonly ElevationGrid grid;

        public GeoBounds Area { get => this.area; }
        private readonly GeoBounds area;

        public UtmZone Zone { get => this.zone; }
        private readonly UtmZone zone;

        public double ResolutionMeters { get => this.resolutionMeters; }
        private readonly double resolutionMeters;

        public double DefaultCellSize => TopoPipeline.DefaultCellSize(this.ResolutionMeters);

        public static DemPreview Load(string path) => new DemPreview(path, GeoTiffReader.Read(path));

        public GridEstimate Estimate(double cellSize)
        {
            // Written as !(cellSize > 0) so that NaN is rejected along with zero and negative
            // sizes.
            if (!(cellSize > 0d)) throw new ArgumentOutOfRangeException("cellSize");
            return GridEstimator.Estimate(this.Area.GetUtmEnvelope(this.Zone), cellSize);
        }
    }
}
