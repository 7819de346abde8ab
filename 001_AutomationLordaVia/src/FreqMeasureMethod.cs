/*
 * Frequency measuring methods, numbered from AutoAdaptive = 0 to PeriodInverse = 3.
 */
namespace Automation.LordaVia
{
    public enum FreqMeasureMethod 
    {
        AutoAdaptive       = 0,
        CountingPulseBySysTime,
        CountingPulseByDevTime,
        PeriodInverse,
    }
}
