/*
 * CntLoad and CntPreset are both 0, so CntHold follows as 1.
 */
namespace Automation.LordaVia
{
    public enum CounterValueRegister
    {
        CntLoad = 0,
        CntPreset = 0,
        CntHold,
        CntOverCompare,
        CntUnderCompare,
    }
}
