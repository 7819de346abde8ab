/*
 * Binds three queries on a native digital I/O control object and declares an event argument struct
 * that carries only an event id.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    internal static class TDioCtrlBase {
        [DllImport("biodaq", EntryPoint = "TDioCtrlBase_getFeatures"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getFeatures(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDioCtrlBase_getPortCount"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getPortCount(IntPtr obj);
        /// <summary>
        /// Returns a bare pointer, and no length comes with it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDioCtrlBase_getPorts"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPorts(IntPtr obj);
    }
    /// <summary>
    /// Sequential layout with a single EventId field, so its native size equals that of EventId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct TDeviceEventArgs {
        public EventId Id;
    }
}
