/*
 * Holds an immutable snapshot of a license period. Every field is readonly and is set only through
 * the private constructor, which is reached through Default, Create for an accepted period, or
 * Invalid for a rejected one. Validity depends only on InvalidReason being null. Invalid states
 * carry the same Free plan and empty values as Default.
 */
using System;

namespace CYMERIX.TopoMap.Core.Licensing {
    /// <summary>
    /// Estado del periodo de licencia: plan, estado, instante de inicio, ancla, plazo,
    /// días extra y motivo de invalidez.
    /// </summary>
    sealed class LicensePeriodState
    {
        readonly Plan _plan;
        readonly string _state;
        /// <summary>
        /// Backs the Started property; the constructor stores its started argument here.
        /// </summary>
        readonly DateTime? _resetMoment;
        readonly DateTime? _anchor;
        readonly LicenseTerm _term;
        readonly int _extraDays;
        readonly string _invalidReason;

        private LicensePeriodState( Plan plan, string state, DateTime? started, DateTime? anchor
                 , LicenseTerm term, int extraDays, string invalidReason )
         { _plan = plan; _state = state; _resetMoment = started; _anchor = anchor
            ;_term = term; _extraDays = extraDays; _invalidReason = invalidReason; }
        public Plan Plan
      => _plan;
        public string State
      => _state;
        public DateTime? Started
      => _resetMoment;
        public DateTime? Anchor
      => _anchor;
        public LicenseTerm Term
      => _term;
        public int ExtraDays
      => _extraDays;
        public string InvalidReason
      => _invalidReason;
        /// <summary>
        /// Default and every Create result report valid because their reason is null. Invalid(null)
        /// would also report valid, because validity is judged only by the reason.
        /// </summary>
        public bool IsValid
      => InvalidReason == null;
        /// <summary>
        /// This is one shared instance. No member can change it after construction, so every caller
        /// sees the same Free values.
        /// </summary>
        static readonly LicensePeriodState _default =
            new LicensePeriodState(Plan.Free, null, null, null, LicenseTerm.None, 0, null);
        public static LicensePeriodState Default
      => _default;
        /// <summary>
        /// Create never sets a reason. The dates, term and extraDays are stored exactly as given,
        /// with no range checks.
        /// </summary>
        internal static LicensePeriodState Create( Plan plan, string state, DateTime? started, DateTime? anchor
                           , LicenseTerm term, int extraDays )
            => new LicensePeriodState(plan, state, started, anchor, term, extraDays, null);
        internal static LicensePeriodState Invalid( string reason )
            => new LicensePeriodState(Plan.Free, null, null, null, LicenseTerm.None, 0, reason);
    }
}
