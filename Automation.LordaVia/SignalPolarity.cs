using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Polarity of a counter clock or gate signal. Marshalled as its underlying integer; the code names no value,
    /// the values come from the driver's feature lists.
    /// </summary>
    public enum SignalPolarity
    {
    }
}
