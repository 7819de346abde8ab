using System;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Must match the driver's callback convention; keep delegate instances referenced while
    /// registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void DeviceEventDelegate(
        IntPtr sender,         
        ref TDeviceEventArgs args,
        IntPtr userParam               
    );
}
