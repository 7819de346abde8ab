using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Value range of an analog channel. Marshalled as its underlying integer; other values come from the
    /// driver's feature lists.
    /// </summary>
    public enum ValueRange
    {
        /// <summary>
        /// Type J thermocouple. 0 is left out, so a zero-filled range setting is not read as a thermocouple range.
        /// </summary>
        ThermocoupleJ = 1,
    }
}
