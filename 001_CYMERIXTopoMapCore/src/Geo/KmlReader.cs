using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// One named polygon ring imported from KML or KMZ. The ring is open: the implicit
    /// closing edge is not duplicated, matching <see cref="GeoPolygon"/>.
    /// </summary>
    public sealed class KmlShape
    {
        /// <summary>Creates one imported polygon ring.</summary>
        public KmlShape(string name, IReadOnlyList<GeoPoint> ring, int originalVertexCount)
        {
            Name = name;
            Ring = ring;
            OriginalVertexCount = originalVertexCount;
        }

        /// <summary>Placemark name or positional fallback.</summary>
        public string Name { get; }
        /// <summary>Simplified ring, normally no more than 400 vertices.</summary>
        public IReadOnlyList<GeoPoint> Ring { get; }
        /// <summary>Vertex count before simplification, for the import summary.</summary>
        public int OriginalVertexCount { get; }
        /// <summary>True when more than 400 vertices were reduced.</summary>
        public bool WasSimplified => OriginalVertexCount > Ring.Count;
    }

    /// <summary>The imported file is malformed or contains no usable polygon.</summary>
    public sealed class KmlFormatException : Exception
    {
        /// <summary>Creates an import format error with its original diagnostic cause.</summary>
        public KmlFormatException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Reads outer polygon rings from KML and KMZ. Holes are ignored; rings
    /// exceeding 400 vertices are simplified.
    /// </summary>
    public static class KmlReader
    {
        /// <summary>Rings with more vertices are reduced before masking.</summary>
        public const int MaxVertices = 400;

        /// <summary>
        /// Reads every imported shape. KMZ is detected by its ZIP signature, not by the
        /// file extension.
        /// </summary>
        public static IReadOnlyList<KmlShape> Read(string path)
        {
            // Whitespace-only paths are rejected with the same exception as null.
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException(nameof(path));
            try
            {
                // The stream is rewound after sniffing, so the chosen reader sees the file from
                // byte zero.
                using (var source = File.OpenRead(path))
                    return Read(source, LooksLikeZip(source));
            }
            catch (IOException e)
            {
                // IO and access failures are wrapped, so callers only need to handle
                // KmlFormatException.
                throw new KmlFormatException("The KML file could not be read: " + e.Message, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new KmlFormatException("The KML file could not be accessed.", e);
            }
        }

        /// <summary>Reads from a stream. Set <paramref name="zipped"/> for KMZ.</summary>
        public static IReadOnlyList<KmlShape> Read(Stream stream, bool zipped)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (!zipped) return ReadDocument(LoadDocument(stream));

            try
            {
                // leaveOpen is true, so disposing the archive does not close the caller's stream.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
                {
                    // A root doc.kml is preferred, then the least deeply nested .kml entry.
                    var entry = zip.Entries.Where(e =>
                            e.FullName.EndsWith(".kml", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(e => e.FullName.Equals("doc.kml", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                        .ThenBy(e => e.FullName.Count(c => c == '/'))
                        .FirstOrDefault();
                    if (entry == null)
                        throw new KmlFormatException("The KMZ archive contains no KML document.");

                    using (var input = entry.Open()) return ReadDocument(LoadDocument(input));
                }
            }
            catch (InvalidDataException e)
            {
                throw new KmlFormatException("The file has a KMZ signature but is not a valid ZIP archive.", e);
            }
        }

        private static bool LooksLikeZip(Stream stream)
        {
            var header = new byte[2];
            // A stream shorter than two bytes is treated as plain KML.
            int bytes = stream.Read(header, 0, 2);
            stream.Seek(0, SeekOrigin.Begin);
            return bytes == 2 && header[0] == 0x50 && header[1] == 0x4B;
        }

        private static XDocument LoadDocument(Stream stream)
        {
            try
            {
                // DTDs are prohibited and no resolver is set, so the document cannot pull in
                // external entities or files.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                };
                using (var reader = XmlReader.Create(stream, settings))
                    return XDocument.Load(reader);
            }
            catch (XmlException e)
            {
                throw new KmlFormatException("The KML document is not valid XML: " + e.Message + ".", e);
            }
        }

        private static IReadOnlyList<KmlShape> ReadDocument(XDocument document)
        {
            var preferred = new List<KmlShape>();
            var fallback = new List<KmlShape>();
            int unnamedCount = 0;
            // Elements are matched by local name only, so any KML namespace or prefix is accepted.
            foreach (var polygon in document.Descendants().Where(e =>
                e.Name.LocalName == "Polygon" || e.Name.LocalName == "LineString" ||
                e.Name.LocalName == "LinearRing"))
            {
                // A LinearRing inside a Polygon is read through its Polygon and
                // must not become a second imported shape.
                if (polygon.Name.LocalName == "LinearRing" && polygon.Ancestors().Any(
                        e => e.Name.LocalName == "Polygon"))
                {
                    continue;
                }
                XElement outer;
                // A LineString or a standalone LinearRing holds its coordinates directly; a
                // Polygon keeps them under outerBoundaryIs.
                if (polygon.Name.LocalName != "Polygon")
                    outer = polygon.Elements().FirstOrDefault(e => e.Name.LocalName == "coordinates");
                else
                {
                    var xmlBoundary = polygon.Elements().FirstOrDefault(
                        e => e.Name.LocalName == "outerBoundaryIs");
                    // A valid polygon has exactly one outer ring; a hole is not a fallback
                    // ring for the same polygon and would produce the wrong target area.
                    outer = xmlBoundary?.Descendants().FirstOrDefault(e => e.Name.LocalName == "coordinates");
                }
                if (outer == null) continue;
                var rawRing = ParseCoordinates(outer.Value);
                // A LineString counts as a closed ring only when its first and last
                // coordinates repeat.
                bool closedRing = polygon.Name.LocalName != "LineString" ||
                    (rawRing.Count >= 4 && Equivalent(rawRing[0], rawRing[rawRing.Count - 1]));
                var group = CleanRing(rawRing);
                if (group.Count < 3) continue;

                string name = NearestName(polygon);
                // The counter advances only for shapes that survive cleaning, so unnamed shapes
                // are numbered without gaps.
                if (string.IsNullOrWhiteSpace(name)) name = "KML area " + (++unnamedCount).ToString(CultureInfo.InvariantCulture);
                (closedRing ? preferred : fallback).Add(
                    new KmlShape(name.Trim(), Simplify(group), group.Count));
            }

            // Closed rings are explicit polygon boundaries. Open LineStrings are
            // only used when the file has no closed rings.
            var shapes = preferred.Count > 0 ? preferred : fallback;
            if (shapes.Count == 0)
            {
                // A file holding only line geometry has no target boundary.
                if (document.Descendants().Any(e => e.Name.LocalName == "LineString"))
                    throw new KmlFormatException("The KML contains only LineString decision edges, " +
                        "not a target polygon. Draw a target polygon or export Polygon/LinearRing geometry.");
            }
            // This also covers files with only degenerate polygons, which get the generic message.
            if (shapes.Count == 0)
                throw new KmlFormatException("The KML contains no polygon with at least three vertices.");

            foreach (var group in shapes.GroupBy(s => s.Name))
            {
                if (group.Count() > 1)
                {
                    // Names are display labels, never identity. Preserve every polygon
                    // ring under a positional name, including an already-named first area.
                    int suffix = 0;
                    foreach (var shape in group.ToList())
                        shapes[shapes.IndexOf(shape)] = new KmlShape(
                            shape.Name + " (" + (++suffix).ToString(CultureInfo.InvariantCulture) + ")",
                            shape.Ring, shape.OriginalVertexCount);
                }
            }
            return shapes;
        }

        private static string NearestName(XElement element)
        {
            var placemark = element.Ancestors().FirstOrDefault(e => e.Name.LocalName == "Placemark");
            if (placemark == null) return null;
            // Only the placemark's own child, never a folder or document name.
            return placemark.Elements().FirstOrDefault(e => e.Name.LocalName == "name")?.Value;
        }

        internal static List<GeoPoint> ParseCoordinates(string text)
        {
            var output = new List<GeoPoint>();
            foreach (var item in (text ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' },
                StringSplitOptions.RemoveEmptyEntries))
            {
                // KML ordering is always longitude,latitude.
                var parts = item.Split(',');
                // Items with only one number are skipped. Altitude and any further fields are
                // ignored.
                if (parts.Length < 2) continue;
                if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture,
                        out double longitude) ||
                    !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture,
                        out double latitude)) continue;
                // Out-of-range coordinates are dropped without an error; this can shrink a ring
                // below three vertices so that it is skipped.
                if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180) continue;
                output.Add(new GeoPoint(latitude, longitude));
            }
            return output;
        }

        private static List<GeoPoint> CleanRing(List<GeoPoint> ring)
        {
            var output = new List<GeoPoint>();
            foreach (var point in ring)
                if (output.Count == 0 || !Equivalent(output[output.Count - 1], point)) output.Add(point);
            // This loops, unlike GeoPolygon, so several trailing copies of the start point are all
            // removed.
            while (output.Count > 1 && Equivalent(output[0], output[output.Count - 1]))
                output.RemoveAt(output.Count - 1);
            return output;
        }

        private static bool Equivalent(GeoPoint a, GeoPoint b)
            => Math.Abs(a.Latitude - b.Latitude) < 1e-9 && Math.Abs(a.Longitude - b.Longitude) < 1e-9;

        /// <summary>
        /// Douglas–Peucker reduction to at most <paramref name="limit"/> vertices.
        /// The tolerance starts at 5 cm in projected space and grows geometrically until
        /// the ring fits.
        /// </summary>
        internal static IReadOnlyList<GeoPoint> Simplify(List<GeoPoint> ring, int limit = MaxVertices)
        {
            // Rings at or under the limit are returned as the same list instance.
            if (ring.Count <= limit) return ring;

            // Projection to the zone of the first vertex makes the perpendicular-distance
            // tolerance a metric quantity.
            var zone = UtmZone.FromPoint(ring[0]);
            var projected = ring.Select(p =>
            {
                var u = CoordinateTransformer.ToUtm(p, zone);
                return new Point2D(u.Easting, u.Northing);
            }).ToList();

            double tolerance = 0.05;
            while (true)
            {
                var keep = Simplify(projected, tolerance);
                // Above 1e6 m the tolerance stops growing, so the result may still exceed the
                // limit, but the loop always ends.
                if (keep.Count <= limit || tolerance > 1e6)
                    return keep.Select(i => ring[i]).ToList();
                // A factor of 1.5 per round reaches 1e6 from 0.05 in about 42 rounds.
                tolerance *= 1.5;
            }
        }

        private static List<int> Simplify(List<Point2D> ring, double epsilon)
        {
            // Split the ring at the vertex farthest from the first vertex and
            // simplify both halves.
            int anchor = 0;
            double best = -1;
            for (int i = 1; i < ring.Count; i++)
            {
                double d = ring[0].DistanceTo(ring[i]);
                if (d > best) { best = d; anchor = i; }
            }

            // Index ring.Count stands for the first vertex again, so the second half closes the
            // ring; it is flagged but never emitted.
            var keep = new bool[ring.Count + 1];
            keep[0] = keep[anchor] = keep[ring.Count] = true;
            Simplify(ring, 0, anchor, epsilon, keep);
            Simplify(ring, anchor, ring.Count, epsilon, keep);

            var indices = new List<int>();
            for (int i = 0; i < ring.Count; i++) if (keep[i]) indices.Add(i);
            return indices;
        }

        private static void Simplify(List<Point2D> ring, int start, int end, double epsilon, bool[] keep)
        {
            // An explicit stack replaces recursion, so long rings cannot overflow the call stack.
            var stack = new Stack<(int Start, int End)>();
            stack.Push((start, end));

            while (stack.Count > 0)
            {
                var segment = stack.Pop();
                int first = segment.Start;
                int last = segment.End;
                // A range without interior vertices needs no work.
                if (last - first < 2) continue;

                var a = ring[first];
                var b = ring[last % ring.Count];
                int farthest = -1;
                // Starting at epsilon means a vertex is kept only if it lies strictly farther away
                // than the tolerance.
                double maximum = epsilon;
                for (int i = first + 1; i < last; i++)
                {
                    double distance = PerpendicularDistance(ring[i], a, b);
                    if (distance > maximum) { maximum = distance; farthest = i; }
                }

                if (farthest < 0) continue;
                keep[farthest] = true;
                stack.Push((first, farthest));
                stack.Push((farthest, last));
            }
        }

        private static double PerpendicularDistance(Point2D point, Point2D a, Point2D b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            var lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared > 0 ? Math.Max(0, Math.Min(1, ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / lengthSquared)) : 0;
            return point.DistanceTo(new Point2D(a.X + t * dx, a.Y + t * dy));
        }
    }
}
