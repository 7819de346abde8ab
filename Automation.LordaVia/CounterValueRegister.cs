namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the counter value resource to be read or written.
    /// </summary>
    public enum CounterValueRegister
    {
        /// <summary>
        /// Current value register.
        /// </summary>
        CntLoad,
        /// <summary>
        /// Preset value register.
        /// </summary>
        CntPreset = CntLoad,
        /// <summary>
        /// Hold value register.
        /// </summary>
        CntHold,
        /// <summary>
        /// Comparison over value register.
        /// </summary>
        CntOverCompare,
        /// <summary>
        /// Comparison under value register.
        /// </summary>
        CntUnderCompare
    }
}
