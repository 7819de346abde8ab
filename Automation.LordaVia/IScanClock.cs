/*
 * The same source and rate members as IConvertClock, with an integer scan count get and set pair
 * added.
 */
namespace Automation.LordaVia
{
    internal interface IScanClock 
    {
        SignalDrop[] getSptedSources();
        SignalDrop   getSource();
        void         setSource(SignalDrop value);

        //converRate
        double       getRate();
        void         setRate(double value);

        int          getScanCount();
        void         setScanCount(int value);
    }
}
