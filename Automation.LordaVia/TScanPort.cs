using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    /// <summary>
    /// Binds the scan port settings of buffered DI and DO; the setters report failure only through
    /// the returned ErrorCode.
    /// </summary>
    internal static class TScanPort {
        /// <summary>
        /// EntryPoint must match the native export name exactly; the managed method names can
        /// change freely. The getters return the value directly and carry no error code.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TScanPort_getPortStart"), SuppressUnmanagedCodeSecurity]
        public static extern int getPortStart(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TScanPort_setPortStart"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setPortStart(IntPtr obj, int value);
        [DllImport("biodaq", EntryPoint = "TScanPort_getPortCount"), SuppressUnmanagedCodeSecurity]
        public static extern int getPortCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TScanPort_setPortCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setPortCount(IntPtr obj, int value);
        [DllImport("biodaq", EntryPoint = "TScanPort_getSectionLength"), SuppressUnmanagedCodeSecurity]
        public static extern int getSectionLength(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TScanPort_setSectionLength"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSectionLength(IntPtr obj, int value);
        [DllImport("biodaq", EntryPoint = "TScanPort_getSectionCount"), SuppressUnmanagedCodeSecurity]
        public static extern int getSectionCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TScanPort_setSectionCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSectionCount(IntPtr obj, int value);
        [DllImport("biodaq", EntryPoint = "TScanPort_getCycles"), SuppressUnmanagedCodeSecurity]
        public static extern int getCycles(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TScanPort_setCycles"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCycles(IntPtr obj, int value);
        /// <summary>
        /// count is the length of map; the native side writes that many port numbers into it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TScanPort_getPortMap"), SuppressUnmanagedCodeSecurity]
        public static extern void getPortMap(IntPtr obj, int count, byte[] map);
        /// <summary>
        /// map must hold at least count bytes.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TScanPort_setPortMap"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setPortMap(IntPtr obj, int count, byte[] map);
    }
}
