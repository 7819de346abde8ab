namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the operation mode of Counter.
    /// </summary>
    public enum CounterOperationMode
    {
        /// <summary>
        /// The operation mode is 8254 mode0.
        /// </summary>
        C8254_M0,
        /// <summary>
        /// The operation mode is 8254 mode1.
        /// </summary>
        C8254_M1,
        /// <summary>
        /// The operation mode is 8254 mode2.
        /// </summary>
        C8254_M2,
        /// <summary>
        /// The operation mode is 8254 mode3.
        /// </summary>
        C8254_M3,
        /// <summary>
        /// The operation mode is 8254 mode4.
        /// </summary>
        C8254_M4,
        /// <summary>
        /// The operation mode is 8254 mode5.
        /// </summary>
        C8254_M5,
        /// <summary>
        /// The operation mode is 8253 mode0.
        /// </summary>
        C1780_MA,
        /// <summary>
        /// The operation mode is 8253 mode1.
        /// </summary>
        C1780_MB,
        /// <summary>
        /// The operation mode is 8253 mode2.
        /// </summary>
        C1780_MC,
        /// <summary>
        /// The operation mode is 8253 mode3.
        /// </summary>
        C1780_MD,
        /// <summary>
        /// The operation mode is 8253 mode4.
        /// </summary>
        C1780_ME,
        /// <summary>
        /// The operation mode is 8253 mode5 with non-retrigger mode.
        /// </summary>
        C1780_MF,
        /// <summary>
        /// The operation mode is 9513A up-down counting independently mode.
        /// </summary>
        C1780_MG,
        /// <summary>
        /// The operation mode is 9513A up-down counting cascaded mode.
        /// </summary>
        C1780_MH,
        /// <summary>
        /// The operation mode is 9513A repeated single cycle mode.
        /// </summary>
        C1780_MI,
        /// <summary>
        /// The operation mode is 9513A repeated or non-repeated single cycle
        /// mode.
        /// </summary>
        C1780_MJ,
        /// <summary>
        /// The operation mode is signal cycle mode.
        /// </summary>
        C1780_MK,
        /// <summary>
        /// The operation mode is frequency measurement.
        /// </summary>
        C1780_ML,
        /// <summary>
        /// The operation mode is overflow detection.
        /// </summary>
        C1780_MO,
        /// <summary>
        /// The operation mode is dual layer up-down counter configured module.
        /// </summary>
        C1780_MR,
        /// <summary>
        /// The operation mode is single layer up-down counter configured
        /// module.
        /// </summary>
        C1780_MU,
        /// <summary>
        /// The operation mode is free run module.
        /// </summary>
        C1780_MX
    }
}
