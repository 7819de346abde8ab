/*
 * Counter pairs for cascading: GroupNone = 0, Cnt0Cnt1 = 1, up to Cnt6Cnt7 = 4.
 */
namespace Automation.LordaVia
{
    public enum CounterCascadeGroup
    {
        GroupNone = 0,
        Cnt0Cnt1,
        Cnt2Cnt3,
        Cnt4Cnt5,
        Cnt6Cnt7,
    }
}
