namespace CYMERIX.TopoMap.Core.Resources
{
    /// <summary>Texts of the request validation.</summary>
    internal static class GeneratedResources
    {
        public static string LocalFileNotFound() => "The local DEM file does not exist: ";
        public static string AreaMissing() => "Choose an area: a rectangle or a polygon.";
        public static string SourceMissing() => "Choose a DEM source.";
        public static string CellSizeInvalid() => "The cell size must be a positive number.";
        public static string ContourOptionsMissing() => "Contour options are missing.";
        public static string SectorLabelFormat() => "Sector {0}{1}";
    }
}
