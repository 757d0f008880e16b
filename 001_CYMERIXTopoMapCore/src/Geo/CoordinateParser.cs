/*
 * Reads one "latitude, longitude" pair from free text into a GeoPoint. Blank, malformed or
 * out-of-range input makes it return false rather than throw.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CYMERIX.TopoMap.Core.Geo
{
    public static class CoordinateParser
    {
        /// <summary>
        /// The two numbers may be separated by a comma, a semicolon or whitespace, and each may use
        /// a decimal comma, so "37,5 22,1" gives latitude "37,5" and longitude "22,1".
        /// </summary>
        private static readonly Regex PairPattern = new Regex(
            @"^\s*(?<lat>[-+]?\d+(?:[.,]\d+)?)\s*(?:,|;|\s)\s*(?<lon>[-+]?\d+(?:[.,]\d+)?)\s*$",
            RegexOptions.CultureInvariant);

        public static bool TryParse(string text, out GeoPoint point)
        {
            point = default;

            if (string.IsNullOrWhiteSpace(text)) return false;

            Match match = PairPattern.Match(text);
            if (!match.Success) return false;

            if (!TryNumber(match.Groups["lat"].Value, out double latitude) ||
                !TryNumber(match.Groups["lon"].Value, out double longitude))
                return false;

            // The range is checked here because the GeoPoint constructor throws on these values,
            // and this method has to report false instead.
            if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
                return false;

            point = new GeoPoint(latitude, longitude);
            return true;
        }

        private static bool TryNumber(string raw, out double value)
        {
            // Decimal commas become points before an invariant-culture parse, so "37,5" reads as
            // 37.5 whatever the machine's locale.
            return double.TryParse(raw.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
