/*
 * Start and count each have a getSpted array plus get and set; samples and interval are plain
 * integer get and set pairs.
 */
namespace Automation.LordaVia
{
    internal interface IScanChannel
    {
        int[] getSptedStarts();
        int   getStart();
        void  setStart(int value);

        int[] getSptedCounts();
        int   getCount();
        void  setCount(int value);

        int   getSamples();
        void  setSamples(int value);

        int   getInterval();
        void  setInterval(int value);
    }
}
