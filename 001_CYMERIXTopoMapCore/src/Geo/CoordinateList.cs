using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// Parses pasted coordinate lists (Excel / CSV / region coordinate files)
    /// and formats points in the three accepted input modes:
    /// <c>Lat,Lon</c>, <c>Lon,Lat</c>, or UTM <c>Easting,Northing</c>.
    /// </summary>
    public static class CoordinateList
    {
        /// <summary>
        /// Every number is formatted and parsed with the invariant culture, so output and input use
        /// '.' whatever the machine locale is.
        /// </summary>
        private static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        // "37°53′50″N" | "22°44′24″O" | "22.75◦" | 37,8972
        private static readonly Regex DmsPattern = new Regex(
            @"(?<deg>[-+]?\d+(?:[.,]\d+)?)\s*(°|º|o|deg|°)?\s*" +
            @"(?:(?<min>\d+(?:[.,]\d+)?)\s*[′'’`]\s*)?" +
            @"(?:(?<sec>\d+(?:[.,]\d+)?)\s*[″""””]\s*)?" +
            @"(?<hem>[NSEWOnseonwζσvε])?",
            RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        private static readonly Regex NumberPattern = new Regex(
            @"^[-+]?\d+(?:[.,]\d+)?$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Parses pasted text into rows. Handles tab separated Excel copies, comma
        /// separated files, optional headers and optional name columns. Degree-minute-second
        /// notation is recognised.
        /// Unparsable rows are returned with their <see cref="CoordinateRow.Error"/>
        /// set rather than thrown, so a batch can be validated in one pass.
        /// </summary>
        public static List<CoordinateRow> Parse(string text, CoordinateFormat format, UtmZone zone)
        {
            var rows = new List<CoordinateRow>();
            // Byte order marks are removed, and CRLF and then '\r' become '\n', so CRLF, CR and LF
            // line endings all split the same way.
            string normalized = (text ?? string.Empty)
                .Replace("\uFEFF", string.Empty)
                .Replace("\r\n", "\n")
                .Replace('\r', '\n');

            string[] lines = normalized.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim().Trim('\uFEFF');
                if (line.Length == 0)
                    continue;

                CoordinateRow row = ParseLine(line, format, zone);
                if (row != null)
                {
                    // Line numbers are 1-based and count the skipped blank lines, so they match
                    // the line position in the pasted text.
                    row.Line = i + 1;
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>Converts successfully parsed rows to WGS84 points.</summary>
        public static List<GeoPoint> Points(IEnumerable<CoordinateRow> rows)
        {
            // Rows with an Error never get a Point, so they are dropped here without notice.
            return rows.Where(r => r.Point.HasValue).Select(r => r.Point.Value).ToList();
        }

        /// <summary>
        /// Formats points for display back into the coordinate text boxes, in the
        /// requested mode.
        /// </summary>
        public static List<string[]> Format(IEnumerable<GeoPoint> points, CoordinateFormat format, UtmZone zone)
        {
            var lines = new List<string[]>();
            foreach (GeoPoint point in points)
            {
                if (format == CoordinateFormat.Utm)
                {
                    UtmPoint utm = CoordinateTransformer.ToUtm(point, zone);
                    // UTM output keeps up to three decimals, which is millimetre precision, and
                    // writes no trailing zeros.
                    lines.Add(new[] { utm.Easting.ToString("0.###", InvariantCulture), utm.Northing.ToString("0.###", InvariantCulture) });
                    continue;
                }

                // The format "0.0########" always shows at least one decimal and at most nine, so
                // 22 is written as "22.0".
                string lat = point.Latitude.ToString("0.0########", InvariantCulture);
                string lon = point.Longitude.ToString("0.0########", InvariantCulture);
                lines.Add(format == CoordinateFormat.LatLon ? new[] { lat, lon } : new[] { lon, lat });
            }

            return lines;
        }

        /// <summary>
        /// Orders any polygon point list by angle around its centroid, counter-clockwise.
        /// This guarantees a simple (non self-intersecting) polygon for convex and
        /// star-shaped areas.
        /// </summary>
        public static List<GeoPoint> SortAroundCentre(IReadOnlyList<GeoPoint> points)
        {
            // With fewer than three points there is nothing to order, so a copy is returned in the
            // input order.
            if (points.Count < 3)
                return points.ToList();

            double centreLat = points.Average(p => p.Latitude);
            double centreLon = points.Average(p => p.Longitude);
            // Longitude degrees shrink with latitude; scale so angles are not elliptical.
            double lonScale = Math.Cos(centreLat * Math.PI / 180.0);

            var sorted = points
                .OrderBy(p => Math.Atan2(p.Latitude - centreLat, (p.Longitude - centreLon) * lonScale))
                .ToList();

            // Keep the original first vertex first for predictability.
            int firstIndex = sorted.IndexOf(points[0]);
            // The sorted list is rotated so the input's first vertex comes first while the angular
            // order is kept. With equal points, IndexOf finds the first of them.
            return sorted.Skip(firstIndex).Concat(sorted.Take(firstIndex)).ToList();
        }

        private static CoordinateRow ParseLine(string line, CoordinateFormat format, UtmZone zone)
        {
            // Header rows.
            if (line.StartsWith("name", StringComparison.Ordinal) ||
                line.StartsWith("label", StringComparison.Ordinal))
                return null;

            // DMS / hemisphere notation takes priority over the number grid.
            if (format != CoordinateFormat.Utm && DmsPattern.Matches(line).Cast<Match>().Count(m => m.Groups["deg"].Success && m.Value.IndexOfAny(new[] { '°', 'º' }) >= 0) >= 2)
                return ParseDmsLine(line, format);

            List<string> cells = SplitColumns(line);

            var values = new List<string>();
            string label = null;
            foreach (string cell in cells)
            {
                if (NumberPattern.IsMatch(cell))
                {
                    values.Add(cell);
                }
                else if (values.Count == 0 && label == null)
                {
                    label = cell;
                }
            }

            // At least two numeric cells are needed. Text cells that appear after the first number
            // are ignored, and only the first text cell before it becomes the label.
            if (values.Count < 2)
            {
                // A single number is indistinguishable from a name column only when a
                // single cell was detected; treat it as an error instead of dropping.
                if (values.Count == 0 && cells.Count >= 2)
                    return null;
                return new CoordinateRow { Label = label, First = line, Error = "expected two numbers" };
            }

            // "1,37.8972,22.74" — a leading row number is taken as the label.
            if (values.Count >= 3 && label == null && IsLikelyInteger(values[0], format))
            {
                label = values[0];
                values.RemoveAt(0);
            }

            var row = new CoordinateRow { Label = label, First = values[0], Second = values[1] };
            double first = ParseNumber(values[0]);
            double second = ParseNumber(values[1]);

            if (format == CoordinateFormat.Utm)
                ApplyUtm(row, first, second, zone);
            else
                ApplyGeographic(row, format == CoordinateFormat.LatLon ? first : second, format == CoordinateFormat.LatLon ? second : first);

            return row;
        }

        private static void ApplyUtm(CoordinateRow row, double first, double second, UtmZone zone)
        {
            double easting = first;
            double northing = second;

            // Easting and northing entered in the wrong order.
            if (easting >= 1e6 && northing >= 100000 && northing < 1e6)
            {
                double swap = easting;
                easting = northing;
                northing = swap;
                string rowFirst = row.First;
                row.First = row.Second;
                row.Second = rowFirst;
            }

            if (easting < 100000 || easting > 900000)
            {
                row.Error = "Easting is outside the valid UTM range (100 000-900 000)";
                return;
            }

            if (northing < 0 || northing > 10000000)
            {
                row.Error = "Northing is outside the valid UTM range (0-10 000 000)";
                return;
            }

            GeoPoint geo = CoordinateTransformer.ToGeographic(new UtmPoint(easting, northing, zone));
            // A grid value can be inside the easting and northing limits and still invert to a
            // latitude outside the band where UTM applies.
            if (geo.Latitude < UtmZone.MinLatitude || geo.Latitude > UtmZone.MaxLatitude)
            {
                row.Error = "coordinate is outside the UTM validity range (80°S-84°N)";
                return;
            }

            row.Point = geo;
        }

        private static void ApplyGeographic(CoordinateRow row, double latitude, double longitude)
        {
            // The swap error is reported only when the longitude value would work as a latitude.
            // Otherwise both values are simply out of range.
            if (Math.Abs(latitude) > 90.0 && Math.Abs(longitude) <= 90.0)
            {
                row.Error = "latitude and longitude appear swapped for the selected format";
                return;
            }

            if (Math.Abs(latitude) > 90.0 || Math.Abs(longitude) > 180.0)
            {
                // A latitude above 1000 cannot be degrees, so the message points the user to UTM
                // mode.
                row.Error = Math.Abs(latitude) > 1000.0
                    ? "value looks like UTM — switch the format to UTM"
                    : "latitude/longitude is out of range";
                return;
            }

            row.Point = new GeoPoint(latitude, longitude);
        }

        private static CoordinateRow ParseDmsLine(string line, CoordinateFormat format)
        {
            var parsed = new List<(double Value, char Hemisphere, string Text)>();
            foreach (Match match in DmsPattern.Matches(line))
            {
                if (!match.Groups["deg"].Success || match.Value.IndexOfAny(new[] { '°', 'º' }) < 0)
                    continue;

                // Minutes and seconds add to the magnitude; the sign is applied once below.
                double value = Math.Abs(ParseNumber(match.Groups["deg"].Value));
                if (match.Groups["min"].Success)
                    value += ParseNumber(match.Groups["min"].Value) / 60.0;
                if (match.Groups["sec"].Success)
                    value += ParseNumber(match.Groups["sec"].Value) / 3600.0;

                char hemisphere = match.Groups["hem"].Success
                    ? char.ToUpperInvariant(match.Groups["hem"].Value[0])
                    : ' ';

                if (match.Groups["deg"].Value[0] == '-' || hemisphere == 'S' || hemisphere == 'W' || hemisphere == 'O')
                    value = -value;

                parsed.Add((value, hemisphere, match.Value.Trim()));
            }

            // ParseLine sends a line here only after finding at least two matches with a degree
            // sign, so indexes 0 and 1 exist.
            var row = new CoordinateRow { First = parsed[0].Text, Second = parsed[1].Text };

            // Optional leading label before the first coordinate ("Κορινθία 37°55′… 22°44′…").
            int firstOffset = line.IndexOf(parsed[0].Text, StringComparison.Ordinal);
            if (firstOffset > 0)
            {
                string leading = line.Substring(0, firstOffset).Trim(' ', '\t', ',', ';');
                row.Label = leading.Length > 0 ? leading : null;
            }

            double a = parsed[0].Value;
            char hemisphereA = parsed[0].Hemisphere;
            double b = parsed[1].Value;
            char hemisphereB = parsed[1].Hemisphere;

            // Hemisphere letters decide the order when there are any. A is latitude if it is N/S,
            // or if B is E/W/O. Only when neither value has a letter does the selected format
            // decide.
            bool aIsLatitude = hemisphereA == 'N' || hemisphereA == 'S' ||
                               hemisphereB == 'E' || hemisphereB == 'W' || hemisphereB == 'O' ||
                               (hemisphereA != 'E' && hemisphereA != 'W' && hemisphereA != 'O' &&
                                hemisphereB != 'N' && hemisphereB != 'S' &&
                                format == CoordinateFormat.LatLon);

            ApplyGeographic(row, aIsLatitude ? a : b, aIsLatitude ? b : a);
            return row;
        }

        private static List<string> SplitColumns(string line)
        {
            // Tab or semicolon wins first because cells split that way may still hold decimal
            // commas.
            if (line.IndexOf('\t') >= 0 || line.IndexOf(';') >= 0)
                return SplitColumns(line, '\t', ';');

            var bySpace = SplitColumns(line, ' ');

            // Space separated numbers, each with at most one decimal comma.
            if (bySpace.Count(v => NumberPattern.IsMatch(v)) >= 2 && bySpace.All(v => v.Count(ch => ch == ',') <= 1))
                return bySpace;

            return SplitColumns(line.Replace(';', ','), ',', ' ');
        }

        private static List<string> SplitColumns(string line, params char[] separators)
        {
            return line.Split(separators, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Trim().Trim('"'))
                .Where(c => c.Length > 0)
                .ToList();
        }

        private static bool IsLikelyInteger(string cell, CoordinateFormat format)
        {
            return cell.IndexOf('.') < 0 && cell.IndexOf(',') < 0 &&
                   int.TryParse(cell, NumberStyles.Integer, InvariantCulture, out var intValue) &&
                   intValue >= 0 && (format != CoordinateFormat.Utm || intValue < 100000);
        }

        private static double ParseNumber(string text)
        {
            // A decimal comma is changed to a point before parsing. The cell was already matched
            // by NumberPattern, so only one separator can be present.
            return double.Parse(text.Replace(',', '.'), NumberStyles.Float, InvariantCulture);
        }
    }
}
