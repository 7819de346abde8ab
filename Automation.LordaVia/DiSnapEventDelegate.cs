using System;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Must match the driver's callback convention; keep delegate instances referenced while
    /// registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void DiSnapEventDelegate(
        IntPtr sender,
        ref TDiSnapEventArgs args,
        IntPtr userParam
    );
}
