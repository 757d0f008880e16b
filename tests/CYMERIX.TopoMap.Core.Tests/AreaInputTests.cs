/*
 * Checks how area input is read and converted. CoordinateList and CoordinateParser turn typed text
 * into GeoPoints, KmlReader pulls polygon outer rings from KML and KMZ, and CoordinateTransformer
 * moves points between WGS84 and UTM. Each test builds its input in memory or under
 * PipelineTests.TempFolder, calls the reader or converter, and compares the result with
 * hand-worked values. A change to sign handling, axis order, line numbering or projection
 * constants shows up here.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CYMERIX.TopoMap.Core.Geo;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class AreaInputTests
    {
        [Fact]
        public void NegativeDegreesWithMinutesAndSecondsStayNegative()
        {
            // -0°30′ has a zero degree part, so its minus sign can only survive if it is read from
            // the text and not from the degrees. The E suffix on 10°15′ keeps that longitude
            // positive.
            var rows = CoordinateList.Parse("-37°53′50″ -22°44′24″\n-0°30′ 10°15′E", CoordinateFormat.LatLon, new UtmZone(34, false));

            GeoPoint first = rows[0].Point.Value, second = rows[1].Point.Value;
            // The sign covers the whole value: -(37 + 0.8972) ≈ -37.8972. Applying it to the
            // degrees alone would give -37 + 0.8972 = -36.1028.
            Assert.Equal(-(37 + 53 / 60.0 + 50 / 3600.0), first.Latitude, 9);
            Assert.Equal(-(22 + 44 / 60.0 + 24 / 3600.0), first.Longitude, 9);
            // -0°30′ gives -0.5.
            Assert.Equal(-0.5, second.Latitude, 9);
            Assert.Equal(10.25, second.Longitude, 9);
        }

        [Fact]
        public void CoordinateListReadsUtmDecimalAndDmsRowsAndReportsBadOnes()
        {
            var zone = new UtmZone(34, false);
            // The expected point comes from the transformer itself, so this test checks parsing
            // and axis order, not the projection.
            GeoPoint utmPoint = CoordinateTransformer.ToGeographic(new UtmPoint(701234.5, 4197654.25, zone));

            var utm = CoordinateList.Parse("name;E;N\r\nP1;701234,5;4197654,25\r\n\r\n4197654.25 701234.5\n50000 4197654", CoordinateFormat.Utm, zone);
            // In LonLat order, "1,37.8972,22.74" is label 1, lon 37.8972, lat 22.74. The DMS row
            // carries N/E letters that place each value on its own axis. In the last row 137.9
            // lands on latitude.
            var geo = CoordinateList.Parse("1,37.8972,22.74\nKorinthia 37°53′50″N 22°44′24″E\n22.74,137.9", CoordinateFormat.LonLat, zone);

            // Line numbers are 1-based and count the header and the blank line, although neither
            // gives a row.
            Assert.Equal(new[] { 2, 4, 5 }, utm.Select(r => r.Line));
            Assert.Equal("P1", utm[0].Label);
            Assert.Equal(utmPoint, utm[0].Point);
            Assert.Equal(utmPoint, utm[1].Point); // northing and easting swapped back
            // A rejected row keeps its line number and label slot but has no point, only an error.
            Assert.Null(utm[2].Point);
            Assert.NotNull(utm[2].Error);

            Assert.Equal("1", geo[0].Label);
            Assert.Equal(new GeoPoint(22.74, 37.8972), geo[0].Point);
            Assert.Equal("Korinthia", geo[1].Label);
            Assert.Equal(37 + 53 / 60.0 + 50 / 3600.0, geo[1].Point.Value.Latitude, 9);
            Assert.Equal(22.74, geo[1].Point.Value.Longitude, 9);
            Assert.NotNull(geo[2].Error); // a latitude of 137.9
            // Points skips rows with errors, leaving 2 of the 3.
            Assert.Equal(2, CoordinateList.Points(geo).Count);

            // Format writes the columns in the chosen order, longitude first for LonLat, with a
            // dot as decimal separator.
            Assert.Equal(new[] { "37.8972", "22.74" }, CoordinateList.Format(new[] { new GeoPoint(22.74, 37.8972) }, CoordinateFormat.LonLat, zone)[0]);
            Assert.Equal(new[] { "701234.5", "4197654.25" }, CoordinateList.Format(new[] { utmPoint }, CoordinateFormat.Utm, zone)[0]);
        }

        [Fact]
        public void CoordinateParserTakesOneLatLonPair()
        {
            // Accepts a decimal comma, a semicolon between the values and surrounding spaces.
            Assert.True(CoordinateParser.TryParse(" -12,5; 45.25 ", out GeoPoint point));
            Assert.Equal(new GeoPoint(-12.5, 45.25), point);
            // A latitude of 95 is out of range.
            Assert.False(CoordinateParser.TryParse("95, 10", out _));
            // Hemisphere letters are not accepted by this parser.
            Assert.False(CoordinateParser.TryParse("12 N 45 E", out _));
        }

        [Fact]
        public void KmlAndKmzGiveTheirPolygonOuterRings()
        {
            // The inner ring of the polygon must be ignored, and the second Placemark holds only a
            // LineString, which yields no shape.
            const string kml = "<kml xmlns='http://www.opengis.net/kml/2.2'><Document>" +
                "<Placemark><name>Lot</name><Polygon><outerBoundaryIs><LinearRing><coordinates>" +
                "10,50,0 10.01,50,0 10.01,50.01,0 10,50,0</coordinates></LinearRing></outerBoundaryIs>" +
                "<innerBoundaryIs><LinearRing><coordinates>10.002,50.002 10.003,50.002 10.003,50.003</coordinates></LinearRing></innerBoundaryIs></Polygon></Placemark>" +
                "<Placemark><LineString><coordinates>11,51 11.1,51</coordinates></LineString></Placemark></Document></kml>";
            var kmz = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable for ToArray after the archive is
            // disposed and its entry flushed.
            using (var zip = new ZipArchive(kmz, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(zip.CreateEntry("doc.kml").Open()))
                entry.Write(kml);
            // The file holds zip bytes under a .kml name, so the path overload is expected to read
            // zip content whatever the extension.
            string kmzPath = Path.Combine(PipelineTests.TempFolder(), "area.kml");
            File.WriteAllBytes(kmzPath, kmz.ToArray());

            foreach (var shapes in new[] { KmlReader.Read(new MemoryStream(Encoding.UTF8.GetBytes(kml)), false), KmlReader.Read(kmzPath) })
            {
                KmlShape shape = Assert.Single(shapes);
                Assert.Equal("Lot", shape.Name);
                // KML lon,lat,alt triples become lat/lon GeoPoints, the altitude is dropped and
                // the repeated closing vertex is removed: 10,50,0 becomes (50, 10).
                Assert.Equal(new[] { new GeoPoint(50, 10), new GeoPoint(50, 10.01), new GeoPoint(50.01, 10.01) }, shape.Ring);
            }
            // A document without any polygon throws instead of returning an empty list.
            Assert.Throws<KmlFormatException>(() => KmlReader.Read(new MemoryStream(Encoding.UTF8.GetBytes("<kml><LineString><coordinates>1,2 3,4</coordinates></LineString></kml>")), false));
        }

        [Fact]
        public void UtmConversionRoundTripsAndMeetsTheZoneOrigin()
        {
            var north = new UtmZone(33, false);
            var south = new UtmZone(33, true);
            // On the central meridian (15°E) at the equator: the false easting and northing.
            Assert.Equal(500000, CoordinateTransformer.ToUtm(new GeoPoint(0, 15), north).Easting, 6);
            Assert.Equal(0, CoordinateTransformer.ToUtm(new GeoPoint(0, 15), north).Northing, 6);
            // A latitude just below zero is measured in the southern frame, whose false northing
            // is 10 000 000 m.
            Assert.Equal(10000000, CoordinateTransformer.ToUtm(new GeoPoint(-1e-12, 15), south).Northing, 3);
            // Along the central meridian the northing is 0.9996 of the WGS84 meridian arc (4 984 944.4 m to 45°).
            Assert.Equal(0.9996 * 4984944.4, CoordinateTransformer.ToUtm(new GeoPoint(45, 15), north).Northing, 0);
            // Points mirrored about the central meridian mirror about the false easting.
            Assert.Equal(1000000, CoordinateTransformer.ToUtm(new GeoPoint(45, 12.5)).Easting + CoordinateTransformer.ToUtm(new GeoPoint(45, 17.5)).Easting, 6);
            // ToUtm without a zone picks one from the point. 12.5°E and 17.9°E both fall in zone
            // 33, which spans 12°E to 18°E.
            foreach (var point in new[] { new GeoPoint(45.123456, 12.5), new GeoPoint(-33.5, 17.9) })
            {
                UtmPoint utm = CoordinateTransformer.ToUtm(point);
                Assert.Equal(point.Latitude < 0 ? south : north, utm.Zone);
                GeoPoint back = CoordinateTransformer.ToGeographic(utm);
                // The round trip must hold to 9 decimal places of a degree.
                Assert.Equal(point.Latitude, back.Latitude, 9);
                Assert.Equal(point.Longitude, back.Longitude, 9);
            }
        }
    }
}
