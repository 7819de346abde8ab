using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Data source of the device configuration dialog (LordaViaDevice.Show*Dialog). The callers only cast the
    /// caller's int to it and pass it on; the code names no value.
    /// </summary>
    public enum Config_DataSource
    {
    }
}
