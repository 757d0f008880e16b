namespace ContourExport;

/// <summary>Result of measuring the shared coordinate placement.</summary>
internal sealed class PlacementDeviation
{
    /// <summary>
    /// Count is zero and both maxima stay zero when no pairs are measured.
    /// </summary>
    public int Count { get; set; }
    public double MaxHorizontalDeviation { get; set; }
    public double MaxVerticalDeviation { get; set; }
}
