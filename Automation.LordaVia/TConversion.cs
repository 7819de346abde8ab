/*
 * Binds the native conversion object's clock and channel-scan settings as get/set pairs. Getters
 * return values directly, so a native failure cannot surface through them, while each setter
 * returns an ErrorCode the caller must inspect. Values pass by value, except the channel map,
 * which travels through a byte buffer the caller supplies.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    internal static class TConversion {
        [DllImport("biodaq", EntryPoint = "TConversion_getClockSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getClockSource(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TConversion_setClockSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setClockSource(IntPtr obj, SignalDrop value);
        [DllImport("biodaq", EntryPoint = "TConversion_getClockRate"), SuppressUnmanagedCodeSecurity]
        public static extern double getClockRate(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TConversion_setClockRate"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setClockRate(IntPtr obj, double value);
        [DllImport("biodaq", EntryPoint = "TConversion_getChannelStart"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getChannelStart(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TConversion_setChannelStart"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setChannelStart(IntPtr obj, Int32 value);
        [DllImport("biodaq", EntryPoint = "TConversion_getChannelCount"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getChannelCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TConversion_setChannelCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setChannelCount(IntPtr obj, Int32 value);
        /// <summary>
        /// [Out] lets native writes reach the caller's array, and because byte arrays are blittable
        /// the array is pinned and filled in place. count travels separately from the buffer, so
        /// the array must hold at least count bytes.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TConversion_getChannelMap"), SuppressUnmanagedCodeSecurity]
        public static extern void getChannelMap(IntPtr obj, int count, [Out][MarshalAs(UnmanagedType.LPArray, SizeConst = 32)] Byte[] map);
        /// <summary>
        /// [In] marks the map as input only, so nothing is copied back into the array after the
        /// call.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TConversion_setChannelMap"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setChannelMap(IntPtr obj, int count, [In][MarshalAs(UnmanagedType.LPArray, SizeConst = 32)] Byte[] map);
    }
}
