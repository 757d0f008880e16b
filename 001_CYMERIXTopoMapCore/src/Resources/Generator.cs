namespace CYMERIX.TopoMap.Core
{
    /// <summary>The name written into generated element comments.</summary>
    internal static class Generator
    {
        public const string AppName = "CYMERIX TopoMap";
    }
}
