namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the counting type used for frequency-measurement mode.
    /// </summary>
    public enum CountingType
    {
        /// <summary>
        /// Doesn't specify the counting type.
        /// </summary>
        CountingNone,
        /// <summary>
        /// Down counting.
        /// </summary>
        DownCount,
        /// <summary>
        /// Up counting.
        /// </summary>
        UpCount,
        /// <summary>
        /// CU pulse and Ud Level counting.
        /// </summary>
        PulseDirection,
        /// <summary>
        /// CU pulse and CD pulse to count.
        /// </summary>
        TwoPulse,
        /// <summary>
        /// Quadrature (A/B single phase).
        /// </summary>
        AbPhaseX1,
        /// <summary>
        /// 2x Edges (A Phase).
        /// </summary>
        AbPhaseX2,
        /// <summary>
        /// 4x Resolution.
        /// </summary>
        AbPhaseX4,
    }
}
