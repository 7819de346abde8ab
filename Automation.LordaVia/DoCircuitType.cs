namespace Automation.LordaVia
{
    /// <summary>
    /// Circuit type of relative output channel.
    /// </summary>
    public enum DoCircuitType
    {
        /// <summary>
        /// Direct signal output.
        /// </summary>
        TTL,
        /// <summary>
        /// Low drive common.
        /// </summary>
        Sink,
        /// <summary>
        /// High drive common.
        /// </summary>
        Source,
        /// <summary>
        /// On/OFF control outputs.
        /// </summary>
        Relay,
    }
}
