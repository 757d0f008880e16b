/*
 * Immutable result of measuring a geographic box in one UTM zone: the box's width and height in
 * metres, its area, and the projected envelope it covers.
 */
namespace CYMERIX.TopoMap.Core.Geo
{
    public sealed class BoundsMetrics
    {
        public BoundsMetrics(double widthMeters, double heightMeters, double areaSquareMeters, UtmEnvelope envelope)
        {
            WidthMeters = widthMeters;
            HeightMeters = heightMeters;
            AreaSquareMeters = areaSquareMeters;
            Envelope = envelope;
        }

        public double WidthMeters { get; }
        public double HeightMeters { get; }
        public double AreaSquareMeters { get; }
        /// <summary>
        /// Hectares are square metres divided by 10 000, so an area of 250 000 m² reports 25 ha.
        /// </summary>
        public double AreaHectares => AreaSquareMeters / 10000.0;

        public UtmEnvelope Envelope { get; }
    }
}
