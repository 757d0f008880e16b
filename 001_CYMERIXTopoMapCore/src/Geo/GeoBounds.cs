/*
 * Represents a latitude/longitude rectangle and measures it in UTM. The constructor validates each
 * edge and requires south < north and west < east, so a box that crosses the antimeridian cannot
 * be built. Measurements default to the zone of the box centre. GetMetrics projects the four
 * corners and averages opposite edges, while GetUtmEnvelope samples points along every edge so
 * that curved projected edges are still covered. Validation errors and warnings come back as lists
 * for the caller to display rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CYMERIX.TopoMap.Core.Geo
{
    public sealed class GeoBounds
    {
        /// <summary>
        /// Each edge is split into 8 intervals, so GetUtmEnvelope projects 9 samples per edge, with
        /// the corners visited twice.
        /// </summary>
        private const int DensificationSteps = 8;

        public GeoBounds(double south, double west, double north, double east)
        {
            ValidateLatitude(south, nameof(south));
            ValidateLatitude(north, nameof(north));
            ValidateLongitude(west, nameof(west));
            ValidateLongitude(east, nameof(east));

            // Equal values also fail these checks, so a box of zero height or zero width throws.
            if (!(south < north)) throw new ArgumentException("South must be less than North.", nameof(south));
            if (!(west < east)) throw new ArgumentException("West must be less than East.", nameof(west));

            South = south;
            West = west;
            North = north;
            East = east;
        }

        public double South { get; }
        public double West { get; }
        public double North { get; }
        public double East { get; }

        public GeoPoint SouthWest => new GeoPoint(South, West);
        public GeoPoint SouthEast => new GeoPoint(South, East);
        public GeoPoint NorthWest => new GeoPoint(North, West);
        public GeoPoint NorthEast => new GeoPoint(North, East);

        public GeoPoint Center => new GeoPoint((South + North) / 2, (West + East) / 2);

        public UtmZone DefaultUtmZone => UtmZone.FromPoint(Center);
        /// <summary>
        /// The zone numbers of the west and east edges are compared at the centre latitude only.
        /// </summary>
        public bool SpansMultipleUtmZones =>
            UtmZone.FromLatLon(Center.Latitude, West).Number != UtmZone.FromLatLon(Center.Latitude, East).Number;

        public IReadOnlyList<string> GetValidationErrors()
        {
            var errors = new List<string>();

            // Only the south and north edges are tested against the UTM latitude limits; an empty
            // list means no error was found.
            if (South < UtmZone.MinLatitude || North > UtmZone.MaxLatitude)
                errors.Add("Bounds exceed the UTM validity range (80°S - 84°N).");

            return errors;
        }

        public IReadOnlyList<string> GetWarnings()
        {
            var warnings = new List<string>();

            // This is only a warning: every measurement still uses the zone of the box centre.
            if (SpansMultipleUtmZones)
                warnings.Add(string.Format(CultureInfo.InvariantCulture,
                    "Bounds span multiple UTM zones. Default zone {0} will be used.", DefaultUtmZone));

            return warnings;
        }

        public BoundsMetrics GetMetrics()
        {
            return GetMetrics(DefaultUtmZone);
        }

        public BoundsMetrics GetMetrics(UtmZone zone)
        {
            UtmPoint sw = CoordinateTransformer.ToUtm(SouthWest, zone);
            UtmPoint se = CoordinateTransformer.ToUtm(SouthEast, zone);
            UtmPoint ne = CoordinateTransformer.ToUtm(NorthEast, zone);
            UtmPoint nw = CoordinateTransformer.ToUtm(NorthWest, zone);

            // After projection, opposite edges differ in length because the box becomes a
            // trapezoid, so width and height are each the mean of a pair of edges.
            double width = (Distance(sw, se) + Distance(nw, ne)) / 2;
            double height = (Distance(sw, nw) + Distance(se, ne)) / 2;
            // Shoelace area of SW-SE-NE-NW, split into triangles SE-NE and NE-NW around SW; taking
            // the absolute value removes the dependence on winding. For example, corners (0,0),
            // (10,0), (10,5) and (0,5) give 0.5 × (50 + 50) = 50.
            double area = 0.5 * Math.Abs(Cross(se, ne, sw) + Cross(ne, nw, sw));

            return new BoundsMetrics(width, height, area, GetUtmEnvelope(zone));
        }

        public UtmEnvelope GetUtmEnvelope(UtmZone zone)
        {
            // The bounds start at the extreme double values so that the first projected sample
            // sets all four of them.
            double minE = double.MaxValue, minN = double.MaxValue;
            double maxE = double.MinValue, maxN = double.MinValue;

            for (int i = 0; i <= DensificationSteps; i++)
            {
                // t runs 0, 0.125 … 1, moving latitude and longitude across the box in step.
                double t = i / (double)DensificationSteps;
                double latEdge = South + (North - South) * t;
                double lonEdge = West + (East - West) * t;

                // Each step takes one point on each of the four edges; the corners are reached
                // when t is 0 and 1.
                var samples = new[]
                {
                    new GeoPoint(South, lonEdge),
                    new GeoPoint(North, lonEdge),
                    new GeoPoint(latEdge, West),
                    new GeoPoint(latEdge, East)
                };

                foreach (GeoPoint sample in samples)
                {
                    UtmPoint utm = CoordinateTransformer.ToUtm(sample, zone);

                    if (utm.Easting < minE) minE = utm.Easting;
                    if (utm.Easting > maxE) maxE = utm.Easting;
                    if (utm.Northing < minN) minN = utm.Northing;
                    if (utm.Northing > maxN) maxN = utm.Northing;
                }
            }

            return new UtmEnvelope(minE, minN, maxE, maxN, zone);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "S={0:0.######}, W={1:0.######}, N={2:0.######}, E={3:0.######}",
                South, West, North, East);
        }

        private static double Distance(UtmPoint a, UtmPoint b)
        {
            double de = b.Easting - a.Easting;
            double dn = b.Northing - a.Northing;
            return Math.Sqrt(de * de + dn * dn);
        }

        /// <summary>
        /// Z component of (a − o) × (b − o): twice the signed area of triangle o-a-b, positive when
        /// o, a, b turn counter-clockwise.
        /// </summary>
        private static double Cross(UtmPoint a, UtmPoint b, UtmPoint o)
        {
            return (a.Easting - o.Easting) * (b.Northing - o.Northing) - (b.Easting - o.Easting) * (a.Northing - o.Northing);
        }

        private static void ValidateLatitude(double value, string parameterName)
        {
            if (double.IsNaN(value) || value < -90 || value > 90)
                throw new ArgumentOutOfRangeException(parameterName, value, "Latitude must be between -90 and 90.");
        }

        private static void ValidateLongitude(double value, string parameterName)
        {
            if (double.IsNaN(value) || value < -180 || value > 180)
                throw new ArgumentOutOfRangeException(parameterName, value, "Longitude must be between -180 and 180.");
        }
    }
}
