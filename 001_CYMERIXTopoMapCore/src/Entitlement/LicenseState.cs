namespace CYMERIX.TopoMap.Core.Entitlement
{
    /// <summary>The outcome of a licence check.</summary>
    internal sealed class LicenseState
    {
        private LicenseState(bool commercial, string normalizedKey)
        {
            Commercial = commercial;
            NormalizedKey = normalizedKey;
        }

        /// <summary>True only for a verified commercial licence.</summary>
        public bool Commercial { get; }

        /// <summary>The key as verified; null when no key was accepted.</summary>
        public string NormalizedKey { get; }

        public static LicenseState Unavailable() => new LicenseState(false, null);
    }
}
