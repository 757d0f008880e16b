namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// One parsed row of a pasted coordinate list: the texts as read, and either the point or the
    /// reason the row could not be used.
    /// </summary>
    public sealed class CoordinateRow
    {
        /// <summary>1-based line number in the pasted text.</summary>
        public int Line { get; set; }
        public string Label { get; set; }
        public string First { get; set; }
        public string Second { get; set; }
        /// <summary>Why the row was not usable; null when <see cref="Point"/> is set.</summary>
        public string Error { get; set; }
        public GeoPoint? Point { get; set; }
    }
}
