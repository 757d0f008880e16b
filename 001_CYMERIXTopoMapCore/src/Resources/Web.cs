namespace CYMERIX.TopoMap.Core
{
    /// <summary>Web addresses and the user agent of the DEM tile downloads.</summary>
    internal static class Web
    {
        /// <summary>Public root of the Copernicus DEM tiles (COP10 and COP30 folders).</summary>
        public const string DemBaseUrl = "https://opentopography.s3.sdsc.edu/raster/";
        public const string UserAgent = "CYMERIX-TopoMap/";
    }
}
