namespace CYMERIX.TopoMap.Core
{
    /// <summary>Texts of the contour options and their argument names.</summary>
    internal static class Rs
    {
        public const string ct_e001 = "The contour interval must be a positive number.";
        public const string ct_e002 = "Every master line needs a count of at least 1.";
        public const string ct_e003 = "Smoothing must be between 0 and 3 passes.";
        public const string ct_e004 = "The simplification tolerance cannot be negative.";
        public const string ct_e005 = "The minimum length cannot be negative.";
        public const string ct_e006 = "interval";
        public const string ct_e007 = "triangles";
        public const string ct_e008 = "mergeTolerance";
        public const string ct_e019 = "options";
        public const string ct_e020 = "points";
    }
}
