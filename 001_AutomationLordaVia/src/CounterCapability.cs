/*
 * Counter capabilities numbered upward from Primary = 1, so OneShot is 3: sequential values, not
 * bit flags.
 */
namespace Automation.LordaVia
{
    public enum CounterCapability
    {
        Primary=0x1,
        InstantEventCount,
        OneShot,
        TimerPulse,
        InstantFreqMeter,
        InstantPwmIn,
        InstantPwmOut,
        UpDownCount,
    }
}
