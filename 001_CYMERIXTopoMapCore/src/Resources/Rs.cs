namespace CYMERIX.TopoMap.Core
{
    /// <summary>Texts of the contour options and their argument names.</summary>
    internal static class Rs
    {
        public const string IntervalNotPositive = "The contour interval must be a positive number.";
        public const string MasterEveryTooSmall = "Every master line needs a count of at least 1.";
        public const string SmoothingOutOfRange = "Smoothing must be between 0 and 3 passes.";
        public const string SimplifyToleranceNegative = "The simplification tolerance cannot be negative.";
        public const string MinLengthNegative = "The minimum length cannot be negative.";
        public const string IntervalParameter = "interval";
        public const string TrianglesParameter = "triangles";
        public const string MergeToleranceParameter = "mergeTolerance";
        public const string OptionsParameter = "options";
        public const string PointsParameter = "points";
    }
}
