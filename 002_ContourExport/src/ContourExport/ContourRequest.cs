namespace ContourExport;

/// <summary>
/// Settings for one contour export; Layers and Categories are created empty and cannot be replaced.
/// </summary>
internal sealed class ContourRequest
{
    public int SheetIndex { get; set; }
    public int SheetCount { get; set; }
    public int Precision { get; set; }
    public double MinElevation { get; set; }
    public double MaxElevation { get; set; }
    public string? ProjectName { get; set; }
    public List<string> Layers { get; } = [];
    public List<string> Categories { get; } = [];
    public string? Label { get; set; }
}
