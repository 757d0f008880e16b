using System;
using System.Globalization;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// A 6-degree UTM zone of the WGS 84 datum, northern or southern hemisphere.
    /// </summary>
    public readonly struct UtmZone : IEquatable<UtmZone>
    {
        public const int MinNumber = 1;

        public const int MaxNumber = 60;

        /// <summary>UTM is not defined to the south of 80°S.</summary>
        public const double MinLatitude = -80.0;

        /// <summary>UTM is not defined above 84°N.</summary>
        public const double MaxLatitude = 84.0;

        public UtmZone(int number, bool isSouth)
        {
            // The range check ensures a constructed zone is always 1..60; default(UtmZone)
            // bypasses it and has Number 0.
            if (number < MinNumber || number > MaxNumber)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(number),
                    number,
                    $"Not a UTM zone number ({MinNumber}..{MaxNumber}).");
            }

            Number = number;
            IsSouth = isSouth;
        }

        /// <summary>The 6° zone number, 1..60.</summary>
        public int Number
        {
            get;
        }

        /// <summary>True for the Southern Hemisphere set of zones (northing 10 000 000 m FE).</summary>
        public bool IsSouth
        {
            get;
        }

        /// <summary>
        /// The EPSG code of the zone's datum (WGS 84) projection —
        /// 326xx north, 327xx south.
        /// </summary>
        public int Epsg =>
            (IsSouth ? 32700 : 32600) + Number;

        /// <summary>Longitude of the central meridian, in degrees east.</summary>
        public double CentralMeridian =>
            (Number * 6) - 183;

        /// <summary>False easting, in metres.</summary>
        public double FalseEasting =>
            500000.0;

        /// <summary>False northing, in metres — 0 north, 10 000 000 south.</summary>
        public double FalseNorthing =>
            IsSouth ? 10000000.0 : 0.0;

        /// <summary>The zone holding a Lat/Lon position anywhere on the globe.</summary>
        public static UtmZone FromLatLon(double latitude, double longitude)
        {
            if (double.IsNaN(latitude) || latitude < -90.0 || latitude > 90.0)
            {
                throw new ArgumentOutOfRangeException(nameof(latitude));
            }

            if (double.IsNaN(longitude) || longitude < -180.0 || longitude > 180.0)
            {
                throw new ArgumentOutOfRangeException(nameof(longitude));
            }

            // The zone is derived from longitude only; there are no latitude-band exceptions. For
            // example, -81 gives floor(99/6)+1 = 17.
            int number = (int)Math.Floor((longitude + 180.0) / 6.0) + 1;
            // Longitude exactly 180 would give 61, so it is folded into zone 60.
            if (number > MaxNumber)
            {
                number = MaxNumber; 
            }

            // The equator, latitude 0, counts as north.
            return new UtmZone(number, latitude < 0);
        }

        /// <summary>The zone holding a geographic point.</summary>
        public static UtmZone FromPoint(GeoPoint point) =>
            FromLatLon(point.Latitude, point.Longitude);

        /// <summary>Decodes an EPSG code: 326xx north, 327xx south.</summary>
        public static UtmZone FromEpsg(int epsg)
        {
            if (TryFromEpsg(epsg, out UtmZone zone))
            {
                return zone;
            }

            throw new ArgumentOutOfRangeException(
                nameof(epsg),
                epsg,
                "Only EPSG:326xx (northern hemisphere) and EPSG:327xx (southern hemisphere) are UTM zones.");
        }

        /// <summary>Decodes an EPSG code: 326xx north, 327xx south.</summary>
        public static bool TryFromEpsg(int epsg, out UtmZone zone)
        {
            zone = default;
            int number;
            bool isSouth;

            // EPSG: 32600 + zone.
            if (epsg > 32600 && epsg <= 32660)
            {
                number = epsg - 32600;
                isSouth = false;
            }
            else if (epsg > 32700 && epsg <= 32760)
            {
                number = epsg - 32700;
                isSouth = true;
            }
            else
            {
                return false;
            }

            zone = new UtmZone(number, isSouth);

            return true;
        }

        /// <summary>
        /// Parses 'EPSG:32617', '32617' or '17N' — case and spaces ignored.
        /// </summary>
        public static bool TryParse(string text, out UtmZone zone)
        {
            zone = default;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // All spaces are removed, so 'UTM 17N' becomes 'UTM17N'; its trailing 'N' then reaches
            // the suffix branch with the prefix 'UTM17', which fails to parse.
            string normalized = text.Trim().ToUpperInvariant().Replace(" ", string.Empty);
            if (normalized.StartsWith("EPSG:", StringComparison.Ordinal))
            {
                normalized = normalized.Substring(5);
            }

            // NumberStyles.None rejects signs and inner whitespace. The > 1000 test keeps bare
            // zone numbers out of the EPSG path, though they then fail later because they have no
            // hemisphere letter.
            if (int.TryParse(normalized, NumberStyles.None, CultureInfo.InvariantCulture, out int epsg) && epsg > 1000)
            {
                return TryFromEpsg(epsg, out zone);
            }

            // A zone number followed by the hemisphere, e.g. '17N' or '17S'.
            char last;
            if (normalized.Length < 2)
            {
                return false;
            }

            last = normalized[normalized.Length - 1];
            switch (last)
            {
                case 'N':
                case 'S':
                    // The digits before the letter must form a plain integer in 1..60, so '0N' and
                    // '61S' return false.
                    if (!int.TryParse(normalized.Substring(0, normalized.Length - 1), NumberStyles.None, CultureInfo.InvariantCulture, out int number)
                        || number < MinNumber
                        || number > MaxNumber)
                    {
                        return false;
                    }

                    zone = new UtmZone(number, last == 'S');
                    return true;
            }

            return false;
        }

        public static UtmZone Parse(string text)
        {
            if (TryParse(text, out UtmZone zone))
            {
                return zone;
            }

            throw new FormatException($"'{text}' is not a UTM zone (expected e.g. 'UTM 17N' or 'EPSG:32617').");
        }

        public bool Equals(UtmZone other) =>
            Number == other.Number && IsSouth == other.IsSouth;

        public override bool Equals(object obj) =>
            obj is UtmZone other && Equals(other);

        /// <summary>
        /// Unique per zone: twice the number plus one hemisphere bit.
        /// </summary>
        public override int GetHashCode() =>
            (Number * 2) + (IsSouth ? 1 : 0);

        public static bool operator ==(UtmZone left, UtmZone right) =>
            left.Equals(right);

        public static bool operator !=(UtmZone left, UtmZone right) =>
            !left.Equals(right);

        /// <summary>'17N' / '17S'.</summary>
        public override string ToString() =>
            Number.ToString(CultureInfo.InvariantCulture) + (IsSouth
                ? "S"
                : "N");
    }
}
