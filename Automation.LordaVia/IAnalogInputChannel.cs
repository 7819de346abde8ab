/*
 * Extends IAnalogChannel with per-channel get and set pairs for signal type, burnout return type
 * and a double burnout return value. The getSpted arrays for signal and burnout types take no
 * channel index, so one list serves every channel.
 */
namespace Automation.LordaVia
{
    internal interface IAnalogInputChannel:IAnalogChannel
    {
        AiSignalType[]   getSptedSignalTypes ();
        AiSignalType     getSignalType       (int ch);
        void			 setSignalType		 (int ch, AiSignalType value);

        BurnoutRetType[] getSptedBurnoutRetTypes();
        BurnoutRetType   getBurnoutRetType   (int ch);
        void             setBurnoutRetType   (int ch, BurnoutRetType value);

        double           getBurnoutRetValue  (int ch);
        void             setBurnoutRetValue  (int ch, double value);
    }
}
