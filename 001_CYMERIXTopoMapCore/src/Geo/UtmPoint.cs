/*
 * An immutable easting and northing in metres tied to a zone. Equality and hashing use all three
 * values, so identical coordinates in different zones are different points.
 */
using System;
using System.Globalization;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// A position in a UTM zone, in metres.
    /// </summary>
    public readonly struct UtmPoint : IEquatable<UtmPoint>
    {
        public UtmPoint(double easting, double northing, UtmZone zone)
        {
            Easting = easting;
            Northing = northing;
            Zone = zone;
        }

        /// <summary>Easting, in metres.</summary>
        public double Easting
        {
            get;
        }

        /// <summary>Northing, in metres.</summary>
        public double Northing
        {
            get;
        }

        public UtmZone Zone
        {
            get;
        }

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, unlike ==, so a point with NaN coordinates
        /// still equals itself and matches its hash.
        /// </summary>
        public bool Equals(UtmPoint other) =>
            Easting.Equals(other.Easting) && Northing.Equals(other.Northing) && Zone.Equals(other.Zone);

        public override bool Equals(object obj) =>
            obj is UtmPoint other && Equals(other);

        public override int GetHashCode() =>
            (Easting.GetHashCode() * 397) ^ (Northing.GetHashCode() * 31) ^ Zone.GetHashCode();

        /// <summary>
        /// Three decimals show the coordinates to the millimetre.
        /// </summary>
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0:F3} m E, {1:F3} m N, {2}", Easting, Northing, Zone);
    }
}
