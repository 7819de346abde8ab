using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Counting type of an up-down counter (low-level layer). Read as an integer from the driver's feature list;
    /// the code names no value.
    /// </summary>
    public enum SignalCountingType
    {
    }
}
