namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the Digital input channel state when it's not connected and
    /// floated with a high resistance.
    /// </summary>
    public enum DiOpenState
    {
        /// <summary>
        /// Pull high the unconnected input channel.
        /// </summary>
        PullHigh = 0,
        /// <summary>
        /// Pull low the unconnected input channel.
        /// </summary>
        PullLow = 0x11,
        /// <summary>
        /// Do noting.
        /// </summary>
        TriState = 0x33
    }
}
