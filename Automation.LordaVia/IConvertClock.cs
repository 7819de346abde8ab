/*
 * Clock source chosen from SignalDrop values, plus a double rate; no member takes a channel
 * argument.
 */
namespace Automation.LordaVia
{
    internal interface IConvertClock 
    {
        SignalDrop[] getSptedSources();
        SignalDrop   getSource();
        void         setSource(SignalDrop value);

        //converRate
        double       getRate();
        void         setRate(double value);
    }
}
