using System;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Up-down counter event delegate; must match the driver's callback convention. UdCounterCtrl
    /// keeps its instance in a field while it is registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void UdCntrEventDelegate(
        IntPtr sender,
        ref TUdCntrEventArgs args,
        IntPtr userParam
    );

    /// <summary>
    /// Up-down counter event payload; marshalling copies it by position, so the field order and
    /// the fixed 8-int Data array must match the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct TUdCntrEventArgs
    {
        public EventId Id;
        /// <summary>
        /// Number of valid entries in Data.
        /// </summary>
        public int Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] Data;
    }
}
