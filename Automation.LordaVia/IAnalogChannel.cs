/*
 * Per-channel value range get and set, plus getSptedValueRanges, which takes no channel argument.
 */
namespace Automation.LordaVia
{
    internal interface IAnalogChannel
    {
        ValueRange[]     getSptedValueRanges();
        ValueRange       getValueRange       (int ch);
        void setValueRange(int ch, ValueRange value);
    }
}
