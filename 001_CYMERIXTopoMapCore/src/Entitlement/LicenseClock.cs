using System;

namespace CYMERIX.TopoMap.Core.Entitlement
{
    /// <summary>
    /// The licence clock's fixed time. No setting, variable or date sets one, so the stored clock
    /// in <see cref="Settings.TopoSettings"/> always runs from the system time forward.
    /// </summary>
    internal static class LicenseClock
    {
        public static DateTime? Override() => null;
    }
}
