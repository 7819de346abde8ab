using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Unit of a value range, as returned by AdxGetValueRangeInformation. The code names no value.
    /// </summary>
    public enum ValueUnit
    {
    }
}
