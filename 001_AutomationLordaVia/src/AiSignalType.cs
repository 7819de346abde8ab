/*
 * Analog input signal types: SingleEnded is 0 and Differential is 1.
 */
namespace Automation.LordaVia
{
    public enum AiSignalType
    {
        SingleEnded,
        Differential,
    }
}
