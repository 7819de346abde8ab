using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Value range of an analog channel. Marshalled as its underlying integer; other values come from the
    /// driver's feature lists. The thermocouple ranges form one block from ThermocoupleJ to Thermocouplen_250to1300.
    /// </summary>
    public enum ValueRange
    {
        /// <summary>
        /// Type J thermocouple, first of the thermocouple block. 0 is left out of the block, so a zero-filled
        /// range setting is not read as a thermocouple range.
        /// </summary>
        ThermocoupleJ = 1,
        /// <summary>
        /// Type N thermocouple, -250 to 1300, last of the thermocouple block.
        /// </summary>
        Thermocouplen_250to1300 = 2,
    }
}
