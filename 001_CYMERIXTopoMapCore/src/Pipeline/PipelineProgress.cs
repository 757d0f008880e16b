namespace CYMERIX.TopoMap.Core.Pipeline
{
    /// <summary>Avancement de la chaîne de génération.</summary>
    public readonly struct PipelineProgress
    {
        /// <summary>
        /// No range check is made here; callers are expected to pass a fraction within 0.0 to 1.0.
        /// </summary>
        public PipelineProgress(PipelineStage stage, double fraction, string message)
        {
            Stage = stage;
            Fraction = fraction;
            Message = message;
        }

        /// <summary>Étape en cours.</summary>
        public PipelineStage Stage { get; }

        /// <summary>Avancement global <c>[0.0–1.0]</c>.</summary>
        public double Fraction { get; }

        /// <summary>Message court (langue interface).</summary>
        public string Message { get; }
    }
}
