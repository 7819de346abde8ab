namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the way how to adjust an error value in <b>LORDAVIA4</b>.
    /// </summary>
    public enum ErrorRetType
    {
        /// <summary>
        /// Doesn't care the error, use the current value anyway.
        /// </summary>
        Current,
        /// <summary>
        /// Use specified parameter value instead.
        /// </summary>
        ParticularValue,
        /// <summary>
        /// Use the allowed upper limit value instead.
        /// </summary>
        UpLimit,
        /// <summary>
        /// Use the allowed lower limit value instead.
        /// </summary>
        LowLimit,
        /// <summary>
        /// Use the last correct value instead.
        /// </summary>
        LastCorrectValue,
    }
}
