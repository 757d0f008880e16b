/*
 * Converts between WGS84 latitude/longitude and UTM easting/northing using a single shared
 * transverse Mercator projection with the UTM scale factor 0.9996. Going to UTM, the zone's false
 * easting and northing are added; going back, they are subtracted first. It also reports meridian
 * convergence and point scale for a point projected into a chosen zone.
 */
namespace CYMERIX.TopoMap.Core.Geo
{
    public readonly struct ProjectionDistortion
    {
        public ProjectionDistortion(double convergenceDegrees, double scaleFactor)
        {
            ConvergenceDegrees = convergenceDegrees;
            ScaleFactor = scaleFactor;
        }

        public double ConvergenceDegrees { get; }
        public double ScaleFactor { get; }
    }

    public static class CoordinateTransformer
    {
        public const double UtmScaleFactor = 0.9996;

        private static readonly TransverseMercator Projection = new TransverseMercator(Ellipsoid.Wgs84, UtmScaleFactor);

        public static UtmPoint ToUtm(GeoPoint point)
        {
            // Takes the zone from the point itself; call the two-argument overload to project into
            // a neighbouring zone instead.
            return ToUtm(point, UtmZone.FromPoint(point));
        }

        public static UtmPoint ToUtm(GeoPoint point, UtmZone zone)
        {
            // The projection works relative to the zone's central meridian and returns offsets
            // without false origins; the convergence and scale outputs are ignored here.
            Projection.Forward(point.Latitude, point.Longitude, zone.CentralMeridian,
                out double easting, out double northing, out double convergence, out double scale);

            return new UtmPoint(
                easting + zone.FalseEasting,
                northing + zone.FalseNorthing,
                zone);
        }

        public static GeoPoint ToGeographic(UtmPoint point)
        {
            UtmZone zone = point.Zone;
            // False origins are removed before the inverse projection, mirroring what ToUtm added,
            // so a round trip through the same zone returns to the starting point.
            Projection.Inverse(
                point.Easting - zone.FalseEasting,
                point.Northing - zone.FalseNorthing,
                zone.CentralMeridian,
                out double latitude,
                out double longitude);

            return new GeoPoint(latitude, longitude);
        }

        public static ProjectionDistortion GetDistortion(GeoPoint point, UtmZone zone)
        {
            Projection.Forward(point.Latitude, point.Longitude, zone.CentralMeridian,
                out _, out _, out double convergence, out double scale);

            return new ProjectionDistortion(convergence, scale);
        }
    }
}
