namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the analog signal I/O coupling type.
    /// </summary>
    public enum CouplingType
    {
        /// <summary>
        /// Applies DC Coupling.
        /// </summary>
        DCCoupling,
        /// <summary>
        /// Applies AC Coupling.
        /// </summary>
        ACCoupling
    }
}
