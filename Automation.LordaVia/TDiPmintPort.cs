/*
 * Binds a native port object's number and two byte-wide settings, mask and pattern, each with a
 * getter and a setter that returns an ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    internal static class TDiPmintPort {
        [DllImport("biodaq", EntryPoint = "TDiPmintPort_getPort"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getPort(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDiPmintPort_getMask"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getMask(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDiPmintPort_setMask"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setMask(IntPtr obj, Byte value);
        [DllImport("biodaq", EntryPoint = "TDiPmintPort_getPattern"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getPattern(IntPtr obj);
        /// <summary>
        /// Mask and pattern are set by separate calls, so changing both takes two native calls
        /// whose ErrorCodes each need checking, and the caller chooses their order.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDiPmintPort_setPattern"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setPattern(IntPtr obj, Byte value);
    }
}
