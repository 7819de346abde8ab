/*
 * The same members as IScanChannel, one for one, declared as a separate type for ports.
 */
namespace Automation.LordaVia
{
    internal interface IScanPort 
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
