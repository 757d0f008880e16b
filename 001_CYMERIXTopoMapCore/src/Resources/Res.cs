namespace CYMERIX.TopoMap.Core
{
    /// <summary>Texts and data of the DEM sources and the elevation grid.</summary>
    internal static class Res
    {
        public const string GridDimensionsInvalid = "A grid needs at least one column and one row.";
        public const string GridValueCountMismatch = "The value count does not match columns x rows.";
        public const string GridNegativeCellSize = "The cell size must be positive.";
        public const string DemProviderUsgs = "USGS 3DEP";
        public const string DemProviderCopernicus = "Copernicus DEM";
        public const string DemProviderAnadem = "ANADEM";
        public const string DemKindDtm = "DTM";
        public const string DemKindDsm = "DSM";
        public const string DemSourceNeedsApiKey = "This source has no direct tiles; it needs an OpenTopography API key.";
        public const string DemTileDownloadFailed = "Downloading a tile of ";
        public const string DemTileFrom = " from ";
        public const string DemTileFailed = " failed: ";
        public const string DemNoCoverageInArea = " has no data in this area.";
        public const string PartialSuffix = ".partial";
        public const string VersionFallback = "0.0.0";

        /// <summary>
        /// The ANADEM cells (6° zone and 8° band) inside the source's coverage in the catalog:
        /// zones 17 to 25, bands F to P.
        /// </summary>
        public const string AnademCellList =
            "17F 17G 17H 17J 17K 17L 17M 17N 17P 18F 18G 18H 18J 18K 18L 18M 18N 18P " +
            "19F 19G 19H 19J 19K 19L 19M 19N 19P 20F 20G 20H 20J 20K 20L 20M 20N 20P " +
            "21F 21G 21H 21J 21K 21L 21M 21N 21P 22F 22G 22H 22J 22K 22L 22M 22N 22P " +
            "23F 23G 23H 23J 23K 23L 23M 23N 23P 24F 24G 24H 24J 24K 24L 24M 24N 24P " +
            "25F 25G 25H 25J 25K 25L 25M 25N 25P";
    }
}
