/*
 * A fixed, read-only catalog of DEM sources with lookup and selection helpers. Find matches a
 * source code case-insensitively against the list. SuggestFor and Covering choose sources whose
 * CheckCoverage returns Full for a bounds; Default supplies the Copernicus 30 m entry. Nothing
 * here changes after type initialisation.
 */
using System.Collections.Generic;
using System.Linq;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// The default DEM catalog.
    /// Ranges outside them were verified from the API response's triCoveredAreas.
    /// SRTM (srtmgl1): 60°N–56°S. Copernicus: global.
    /// </summary>
    public static class DemCatalog
    {
        /// <summary>
        /// The 90 m limit is nine times the 30 m one (450000 × 9 = 4050000), the square of the
        /// threefold coarser cell, so a 90 m source may take a much wider request.
        /// </summary>
        private const double MaxArea30m = 450000d;
        private const double MaxArea90m = 4050000d;

        /// <summary>
        /// List order matters: Covering yields matches in this order, and All exposes the same
        /// list.
        /// </summary>
        private static readonly IReadOnlyList<DemSource> All_ = new List<DemSource>
        {
            new DemSource("ANADEM", "Anadem / AFAD Ülke DTM'si (Türkiye, ~30 m)", DemKind.Dtm,
                30, -56, 13, -82, -34, "EPSG:4326", MaxArea30m, "ANADEM", new AnademTiles(), true),
            new DemSource("CopernicusWorldDEM-30", "Copernicus GLO-30 DSM (Dünya, ~30 m)", DemKind.Dsm,
                30, -90, 90, -180, 180, "EPSG:4326", MaxArea30m, "Copernicus DEM", new CopernicusTiles(1), true),
            new DemSource("USGS10m", "USGS 3DEP (ABD, ~10 m)", DemKind.Dtm,
                10, 24.4, 49.5, -125, -66.9, "EPSG:4269", MaxArea30m, "USGS 3DEP", new UsgsTiles(), false),
            new DemSource("CopernicusWorldDEM-90", "Copernicus GLO-90 DSM (Dünya, ~90 m)", DemKind.Dsm,
                90, -90, 90, -180, 180, "EPSG:4326", MaxArea90m, "Copernicus DEM", new CopernicusTiles(3), true),
            new DemSource("FABDEM", "FABDEM DTM (global Copernicus DSM, ~30 m)", DemKind.Dtm,
                30, -90, 90, -180, 180, "EPSG:4326", MaxArea30m, "FABDEM", null, true),
            new DemSource("SRTMGL1", "SRTM GL1 DSM (60°K–56°G, ~30 m)", DemKind.Dsm,
                30, -56, 60, -180, 180, "EPSG:4326+5773", MaxArea30m, "NASA SRTM", null, true),
            new DemSource("SRTMGL1_E", "SRTM GL1 Elipsoid DSM (60°K–56°G, ~30 m)", DemKind.Dsm,
                30, -56, 60, -180, 180, "EPSG:4326+5773", MaxArea30m, "NASA SRTM", null, true),
            new DemSource("AW3D30", "ALOS AW3D30 DSM (82°K–82°G, ~30 m)", DemKind.Dsm,
                30, -82, 82, -180, 180, "EPSG:4326+5773", MaxArea30m, "JAXA AW3D30", null, true),
            new DemSource("SRTMGL3", "SRTM GL3 DSM (60°K–56°G, ~90 m)", DemKind.Dsm,
                90, -56, 60, -180, 180, "EPSG:4326+5773", MaxArea90m, "NASA SRTM", null, true),
            new DemSource("EUDTM", "EU-DEM v1.1 DTM (Avrupa, 25 m)", DemKind.Dtm,
                30, 34, 72, -32, 45, "EPSG:4326", MaxArea30m, "EU-DEM", null, true),
            new DemSource("NRCan_CDEM", "Kanada CDEM DTM (~20 m)", DemKind.Dtm,
                30, 41.5, 84, -141, -52, "EPSG:4617+6647", MaxArea30m, "NRCan CDEM", null, true),
            new DemSource("NRCan_HRDEM_DSM", "Kanada HRDEM DSM (~1–2 m)", DemKind.Dsm,
                30, 41.5, 84, -141, -52, "EPSG:4617+6647", MaxArea30m, "NRCan HRDEM", null, true)
        };

        public static IReadOnlyList<DemSource> All { get { return All_; } }

        /// <summary>
        /// Looked up anew on every access rather than stored; it yields null if that code ever
        /// leaves the list.
        /// </summary>
        public static DemSource Default { get { return Find("CopernicusWorldDEM-30"); } }

        public static DemSource Find(string code)
        {
            // A null or unknown code matches nothing, so the result is null rather than an
            // exception.
            return All.FirstOrDefault(s => string.Equals(s.Code, code, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Suggests a DEM for an area: inside the Anadem area → Anadem, USA → USGS 3DEP;
        /// otherwise (and if we can't offer Anadem/USGS) → Copernicus.
        /// </summary>
		public static DemSource SuggestFor(GeoBounds bounds)
		{
			// ANADEM is tried before USGS10m, so when both give Full coverage the first one wins.
			foreach (string code in new[] { "ANADEM", "USGS10m" })
			{
				DemSource source = Find(code);
				if (source.CheckCoverage(bounds) == CoverageStatus.Full)
				{
					return source;
				}
			}
			// Partial coverage does not count: a box only half inside the USGS range still falls
			// back to Copernicus.
			return Default;
		}

        /// <summary>
        /// All DEMs fully covering an area.
        /// </summary>
		public static IEnumerable<DemSource> Covering(GeoBounds bounds)
		{
			// The query is deferred, so coverage is checked again each time the result is
			// enumerated.
			return All.Where(s => s.CheckCoverage(bounds) == CoverageStatus.Full);
		}
    }
}
