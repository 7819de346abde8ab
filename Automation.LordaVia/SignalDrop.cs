using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// A signal drop (clock, gate or trigger source, routing endpoint). Marshalled as its underlying integer;
    /// the code names only SigInvalid, other values come from the driver's feature lists.
    /// </summary>
    public enum SignalDrop
    {
        /// <summary>
        /// No signal. 0, the value an empty list entry (new SignalDrop[1]) holds where SigInvalid is offered.
        /// </summary>
        SigInvalid = 0,
    }
}
