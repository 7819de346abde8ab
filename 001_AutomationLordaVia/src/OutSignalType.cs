/*
 * Output signal forms numbered from OutSignalNone = 0 to ToggledFromHigh = 6.
 */
namespace Automation.LordaVia
{
    public enum OutSignalType
    {
        OutSignalNone = 0,
        ChipDefined,
        NegChipDefined,
        PositivePulse,
        NegativePulse,
        ToggledFromLow,
        ToggledFromHigh,
    }
}
