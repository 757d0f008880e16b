/*
 * Immutable WGS84 latitude/longitude pair that rejects NaN and out-of-range degrees in its
 * constructor. Equality compares both coordinates exactly, and ToString prints seven decimals in
 * invariant culture.
 */
using System;
using System.Globalization;

namespace CYMERIX.TopoMap.Core.Geo
{
    public readonly struct GeoPoint : IEquatable<GeoPoint>
    {
        public GeoPoint(double latitude, double longitude)
        {
            if (double.IsNaN(latitude) || latitude < -90 || latitude > 90)
                throw new ArgumentOutOfRangeException(nameof(latitude), latitude, "Latitude must be between -90 and 90.");

            if (double.IsNaN(longitude) || longitude < -180 || longitude > 180)
                throw new ArgumentOutOfRangeException(nameof(longitude), longitude, "Longitude must be between -180 and 180.");

            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>
        /// Doubles are compared exactly with no tolerance, so 0.1 + 0.2 and 0.3 count as different
        /// latitudes.
        /// </summary>
        public bool Equals(GeoPoint other) => Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        public override bool Equals(object obj) => obj is GeoPoint other && Equals(other);
        /// <summary>
        /// Multiplying by 397 before the XOR keeps swapped coordinates such as (10, 20) and (20,
        /// 10) from hashing alike by construction.
        /// </summary>
        public override int GetHashCode() => Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode();

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0:0.0000000}, {1:0.0000000}", Latitude, Longitude);
    }
}
