/*
 * Edge or level conditions, numbered from ActiveNone = 0 to LowLevel = 5.
 */
namespace Automation.LordaVia
{
    public enum ActiveSignal
    {
        ActiveNone = 0,
        RisingEdge,
        FallingEdge,
        BothEdge,
        HighLevel,
        LowLevel,
    }
}
