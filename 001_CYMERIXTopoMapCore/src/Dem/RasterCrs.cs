/*
 * Describes a raster's coordinate reference system as a kind (geographic or UTM), an EPSG code, a
 * horizontal datum name and an optional UTM zone. The three geographic systems are shared static
 * instances, while each UTM call builds a new one. TryFromEpsg resolves a code by trying the three
 * geographic codes first, then UtmZone's own recognition, then two SIRGAS 2000 UTM code ranges.
 * Datum names come from Strings.Get.
 */
using System.Globalization;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// Coordinate reference system of a raster, identified by its EPSG code.
    /// </summary>
    public sealed class RasterCrs
    {
        public const int EpsgWgs84 = 4326;
        public const int EpsgSirgas2000 = 4674;
        public const int EpsgNad83 = 4269;

        private readonly RasterCrsKind _kind;
        private readonly int _epsg;
        private readonly string _datum;
        private readonly UtmZone? _zone;

        private RasterCrs(RasterCrsKind kind, int epsg, string datum, UtmZone? zone)
        {
            _kind = kind;
            _epsg = epsg;
            _datum = datum;
            _zone = zone;
        }

        public RasterCrsKind Kind { get { return _kind; } }
        public int Epsg { get { return _epsg; } }
        public string HorizontalDatum { get { return _datum; } }
        public UtmZone? Zone { get { return _zone; } }

        /// <summary>
        /// This is a plain string comparison against the same Strings.Get key used when the
        /// instance was built, so both sides must resolve to the same text.
        /// </summary>
        public bool IsSirgas { get { return HorizontalDatum == Strings.Get("rastercrs.datum.sirgas2000"); } }

        public bool IsNad83 { get { return HorizontalDatum == Strings.Get("rastercrs.datum.nad83"); } }

        /// <summary>Geographic WGS84 (EPSG:4326).</summary>
        public static RasterCrs Wgs84Geographic { get { return Wgs84Geo; } }

        /// <summary>Geographic SIRGAS 2000 (EPSG:4674).</summary>
        public static RasterCrs Sirgas2000Geographic { get { return Sirgas2000Geo; } }

        /// <summary>Geographic NAD83 (EPSG:4269).</summary>
        public static RasterCrs Nad83Geographic { get { return Nad83Geo; } }

        public static RasterCrs Utm(UtmZone zone)
        {
            // Systems built here always carry the WGS84 datum; the SIRGAS ranges in TryFromEpsg
            // construct their own instances with the SIRGAS datum.
            return new RasterCrs(RasterCrsKind.Utm, zone.Epsg, Strings.Get("rastercrs.datum.wgs84"), zone);
        }

        public static bool TryFromEpsg(int epsg, out RasterCrs crs)
        {
            crs = null;
            if (epsg == EpsgWgs84)
            {
                crs = Wgs84Geographic;
                return true;
            }
            if (epsg == EpsgSirgas2000)
            {
                crs = Sirgas2000Geographic;
                return true;
            }
            if (epsg == EpsgNad83)
            {
                crs = Nad83Geographic;
                return true;
            }
            UtmZone zone;
            if (UtmZone.TryFromEpsg(epsg, out zone))
            {
                crs = Utm(zone);
                return true;
            }
            // Example: 31965 gives zone 11 and 31976 gives zone 22, both with false as the zone's
            // second argument.
            if (epsg >= 31965 && epsg <= 31976)
            {
                crs = new RasterCrs(RasterCrsKind.Utm, epsg, Strings.Get("rastercrs.datum.sirgas2000"),
                    new UtmZone(epsg - 31954, false));
                return true;
            }
            // Example: 31977 gives zone 17 and 31985 gives zone 25, both with true as the zone's
            // second argument.
            if (epsg >= 31977 && epsg <= 31985)
            {
                crs = new RasterCrs(RasterCrsKind.Utm, epsg, Strings.Get("rastercrs.datum.sirgas2000"),
                    new UtmZone(epsg - 31960, true));
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            // An EPSG code of zero or below is shown as placeholder text instead of a number.
            string epsgPart = _epsg > 0 ? Strings.Get("misc.epsg") + _epsg.ToString(CultureInfo.InvariantCulture) : Strings.Get("rastercrs.noepsg");
            // Any kind other than Geographic is formatted with a zone part.
            if (_kind != RasterCrsKind.Geographic)
            {
                return HorizontalDatum + Strings.Get("rastercrs.utmsep") + Zone + Strings.Get("rastercrs.close") + epsgPart + Strings.Get("rastercrs.close");
            }
            return HorizontalDatum + Strings.Get("rastercrs.geographic") + epsgPart + Strings.Get("rastercrs.close");
        }

        /// <summary>
        /// These initializers call Strings.Get during type initialization, so that lookup must
        /// already work the first time RasterCrs is touched.
        /// </summary>
        private static readonly RasterCrs Wgs84Geo = new RasterCrs(
            RasterCrsKind.Geographic, EpsgWgs84, Strings.Get("rastercrs.datum.wgs84"), null);

        private static readonly RasterCrs Sirgas2000Geo = new RasterCrs(
            RasterCrsKind.Geographic, EpsgSirgas2000, Strings.Get("rastercrs.datum.sirgas2000"), null);

        private static readonly RasterCrs Nad83Geo = new RasterCrs(
            RasterCrsKind.Geographic, EpsgNad83, Strings.Get("rastercrs.datum.nad83"), null);
    }
}
