namespace CYMERIX.TopoMap.Core
{
    /// <summary>Texts of the GeoTIFF reader and writer.</summary>
    internal static class DemStrings
    {
        public const string MdtPathNull = "The DEM path is empty.";
        public const string MdtFileNotFound = "DEM file not found: ";
        public const string CannotRead = "Cannot read the GeoTIFF ";
        public const string InvalidSize = "Invalid raster size in ";
        public const string TooBig = "The raster has {0} x {1} cells, more than can be read at once.";
        public const string ClippedTooBig = "The clipped window has {0} x {1} cells, more than can be read at once.";
        public const string MultibandUnsupported = "Rasters with several bands are not supported (bands: ";
        public const string MultibandAdvice = "); use a single-band DEM.";
        public const string UnsupportedSampleFormat = "Unsupported sample format {0} with {1} bits.";
        public const string RasterNotGeographic = "Only a geographic (latitude/longitude) raster can be clipped: ";
        public const string SirgasWarning = "The raster uses SIRGAS 2000, taken as WGS 84 (difference below a few centimetres).";
        public const string Nad83Warning = "The raster uses NAD83, taken as WGS 84 (difference up to about 2 m).";
        public const string NoGeoKeys = "The file has no GeoTIFF keys: ";
        public const string NonMetricUnitPrefix = "Linear unit ";
        public const string NonMetricUnitMiddle = " is not supported (metres only): ";
        public const string UnsupportedCsModelPrefix = "Model type ";
        public const string CodeUnknown = "an unknown code";
        public const string CodePrefix = "EPSG:";
        public const string UnsupportedCsPrefix = "The coordinate system ";
        public const string UnsupportedCsMiddle = " of ";
        public const string UnsupportedCsSuffix = " is not supported; use geographic WGS 84 / SIRGAS 2000 / NAD83 or UTM.";
        public const string NoTransformationOrPixelScale = "The file has neither a pixel scale nor a transformation: ";
        public const string RotatedGeoTiff = "Rotated rasters are not supported: ";
        public const string PixelNotPositive = "The pixel size is not positive in ";
        public const string ReadFailedPrefix = "Reading ";
        public const string ReadFailedMiddle = " failed";
        public const string ErrorSummaryPrefix = ": ";
        public const string ErrorSeparator = "; ";
        public const string WriterGeographicOnly = "Only a geographic grid can be written.";
        public const string WriteOpenFailed = "Cannot create the GeoTIFF ";
        public const string WriteFailed = "Writing the GeoTIFF failed: ";
    }
}
