/*
 * Burnout return choices, numbered from Current = 0 to LastCorrectValue = 4.
 */
namespace Automation.LordaVia
{
    public enum BurnoutRetType
    {
        Current,
        ParticularValue,
        UpLimit,
        LowLimit,
        LastCorrectValue,
    }
}
