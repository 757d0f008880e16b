namespace CYMERIX.TopoMap.Core.Licensing
{
    /// <summary>
    /// Reglas de acceso compartidas por los flujos del plugin.
    ///
    /// Ley 1: 3 metros el tiempo del Free.
    /// Ley 2: si se acaba el tiempo sigue funcionando en Free.
    /// Ley 3: el Free no abre el flujo Toposólidos/Terrain.
    /// Ley 5: hasta 2 métodos en corridas paralelas.
    /// </summary>
    internal static class AccessRules
    {
        public const double FreeMaxElevation = 3.0;
        public const int MaxParallelRuns = 2;

        /// <summary>
        /// Null means there is no elevation limit.
        /// </summary>
        public static double? LimitFor(Plan plan)
        {
            return plan == Plan.Free ? (double?)FreeMaxElevation : null;
        }

        public static bool IsAllowed(Plan plan, double elevation)
        {
            // The small epsilon accepts values like 3.0000000001 that come from floating-point
            // error.
            return plan == Plan.Pro || elevation <= FreeMaxElevation + 0.000000001;
        }

        public static bool CanUseToposolids(Plan plan)
        {
            // Pro fija el flujo en Toposólidos/Element Mesh; Free usa Terrain.
            return plan == Plan.Pro;
        }
    }
}
