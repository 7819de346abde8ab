using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Action taken when a trigger occurs. Marshalled as its underlying integer; the code names no value, the
    /// values come from the driver's feature lists.
    /// </summary>
    public enum TriggerAction
    {
    }
}
