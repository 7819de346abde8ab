/*
 * Binds a native port object's port number and its byte-wide mask, and declares the sequential
 * struct that carries snapshot event data back from native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    internal static class TDiCosintPort {
        [DllImport("biodaq", EntryPoint = "TDiCosintPort_getPort"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getPort(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDiCosintPort_getMask"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getMask(IntPtr obj);
        /// <summary>
        /// The mask is one byte wide. A failed set is reported only through the returned ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDiCosintPort_setMask"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setMask(IntPtr obj, Byte value);
    }
    /// <summary>
    /// Sequential layout fixes field order to match the native struct. PortData is marshaled as an
    /// inline 32-byte block, so the managed array always has 32 elements whatever Length holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct TDiSnapEventArgs {
        public EventId Id;
        public int SrcNum;
        public int Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] PortData;
    }
}
