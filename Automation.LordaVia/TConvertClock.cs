/*
 * Exposes get and set for a native convert clock's signal source and rate, each keyed by the
 * object handle. Setters report failure through ErrorCode, while getters return raw values.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    internal static class TConvertClock {
        [DllImport("biodaq", EntryPoint = "TConvertClock_getSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getSource(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TConvertClock_setSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSource(IntPtr obj, SignalDrop value);
        [DllImport("biodaq", EntryPoint = "TConvertClock_getRate"), SuppressUnmanagedCodeSecurity]
        public static extern double getRate(IntPtr obj);
        /// <summary>
        /// The rate is passed by value as a double. The native side decides whether to accept it,
        /// and a rejection shows only in the returned ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TConvertClock_setRate"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setRate(IntPtr obj, double value);
    }
}
