using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Position of a signal connection, as returned by AdxGetSignalConnectionInformation. The code names no value.
    /// </summary>
    public enum SignalPosition
    {
    }
}
