/*
 * Counter operation modes in one numbering: the C8254 modes M0 to M5 take 0 to 5, and the C1780
 * modes continue from 6.
 */
namespace Automation.LordaVia
{
    public enum CounterOperationMode
    {
        C8254_M0 = 0,
        C8254_M1,
        C8254_M2,
        C8254_M3,
        C8254_M4,
        C8254_M5,

        /// <summary>
        /// C1780_MA is 6 and the letters run on to C1780_MX = 21; skipped letters leave no numeric
        /// gaps.
        /// </summary>
        C1780_MA,
        C1780_MB,
        C1780_MC,
        C1780_MD,
        C1780_ME,
        C1780_MF,
        C1780_MG,
        C1780_MH,
        C1780_MI,
        C1780_MJ,
        C1780_MK,
        C1780_ML,
        C1780_MO,
        C1780_MR,
        C1780_MU,
        C1780_MX,
    }
}
