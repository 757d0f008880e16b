using System;

namespace CYMERIX.TopoMap.Core.Entitlement
{
    /// <summary>
    /// Checks a licence key. No key format or signing key exists in this build, so every key is
    /// refused and the product stays on its free plan.
    /// </summary>
    internal static class LicenseToken
    {
        /// <summary>A process-wide unlocked key; nothing sets one.</summary>
        public static string Unlocked => null;

        public static LicenseState Inspect(string key, DateTime now) => LicenseState.Unavailable();
    }
}
