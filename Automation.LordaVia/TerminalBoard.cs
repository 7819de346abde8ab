using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Terminal board attached to a device. Marshalled as its underlying integer; the code names no value, the
    /// values come from the driver's list of supported boards.
    /// </summary>
    public enum TerminalBoard
    {
    }
}
