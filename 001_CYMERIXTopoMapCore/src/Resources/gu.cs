namespace fh
{
    /// <summary>Texts of the terrain pipeline and the package integrity check.</summary>
    internal static class gu
    {
        // Licence payload defaults.
        public static string a() => "TopoMap";
        public static string aN() => "free";

        // Argument names.
        public static string aa() => "grid";
        public static string eX() => "request";

        // Pipeline progress.
        public static string ex() => "Checking the request…";
        public static string ey() => "Downloading ";
        public static string dO() => "…";
        public static string eZ() => "DEM taken from the cache.";
        public static string ez() => "Reading the DEM…";
        public static string FC() => "Resampling to UTM zone {0} ({1} points)…";
        public static string FE() => "Generating contours…";
        public static string FF() => "Done.";
        public static string ew() => "Downloading {0}: {1:0} KB";

        // Pipeline errors and warnings.
        public static string BH() => "\n";
        public static string eY() => "No DEM repository is set up for downloads.";
        public static string FA() => "The DEM holds no valid elevation.";
        public static string Fa() => "The cell size of {0} m is under half the source resolution ({1:0.##} m): the grid only interpolates.";
        public static string FB() => "A {0} m cell gives {1} points, over the limit of {2}. Use a cell of at least {3:0.##} m (source resolution {4:0.##} m).";
        public static string Fb() => "The grid has {0} points, more than the {1} asked for; a cell of {2:0.##} m would keep to it.";
        public static string bz() => "The area holds no DEM data after resampling.";
        public static string Fc() => "The DEM does not reach every edge of the area.";
        public static string FD() => "{0} grid nodes lie outside the DEM and stay empty.";
        public static string Fd() => "No DEM data lies inside the polygon.";
        public static string Fe() => " is a surface model with voids in steep terrain; check the result.";
        public static string ab() => "The polygon covers {1:0.##} ha, over the limit of {0:0.##} ha.";
        public static string aB() => "The area covers {1:0.##} ha, over the limit of {0:0.##} ha.";
        public static string aC() => "The area lies outside the coverage of ";
        public static string ac() => ".";
        public static string aD() => "The area is only partly covered by ";
        public static string ad() => "; the rest stays empty.";
        public static string aE() => "The area ({0:0.##} km²) is larger than {1} allows ({2:0} km²).";

        // Package integrity manifest.
        public static string aI() => CYMERIX.TopoMap.Core.Licensing.PackageIntegrity.ManifestFileName;
        public static string al() => "CYMERIX.TopoMap.Core.dll";
        public static string aM() => "CYMERIX.TopoMap.UI.dll";
        public static string am() => "CYMERIX.TopoMap.Revit.dll";
        public static string j() => "integrity";
        public static string aJ() => "tag";
        public static string L() => "{\"integrity\":\"";
        public static string l() => "\",\"tag\":\"";
        public static string M() => "\"}";
        public static string ak() => "\"";
        public static string aL() => "\":\"";
        public static string aK() => "\n";
        public static string aj() => " ";
        public static string o() => "-";
        public static string ai() => CYMERIX.TopoMap.Core.Licensing.PackageIntegrity.TamperedMessage;
    }
}
