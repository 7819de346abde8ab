/*
 * Get and set pairs for one Cjc channel, a Cjc value and an update frequency; no member takes a
 * channel index, and getSptedCjcChannels returns channel numbers as ints.
 */
namespace Automation.LordaVia
{
    internal interface ICjcSetting
    {
        int[]            getSptedCjcChannels ();
        int              getCjcChannel       ();
        void             setCjcChannel       (int value);

        double           getCjcValue         ();
        void             setCjcValue         (double value);

        double           getUpdateFrequency  ();
        void             setUpdateFrequency  (double value);
    }
}
