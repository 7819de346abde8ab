/*
 * Forwards TAoCtrlBase_ calls in the native biodaq library: three read-only queries and a get/set
 * pair for each of two external reference values. Getters return their value directly, while
 * setters return an ErrorCode that the caller must inspect, since nothing here throws on failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    static class TAoCtrlBase
    {
        /// <summary>
        /// Returns a raw IntPtr that this class does not wrap, read or free.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_getFeatures")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getFeatures(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_getChannels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_getChannelCount")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_getExtRefValueForUnipolar")]
        [SuppressUnmanagedCodeSecurity]
        public static extern double getExtRefValueForUnipolar(IntPtr obj);
        /// <summary>
        /// The double goes to native code unchecked, and any rejection shows up only in the
        /// returned ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_setExtRefValueForUnipolar")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setExtRefValueForUnipolar(IntPtr obj, double value);
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_getExtRefValueForBipolar")]
        [SuppressUnmanagedCodeSecurity]
        public static extern double getExtRefValueForBipolar(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoCtrlBase_setExtRefValueForBipolar")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setExtRefValueForBipolar(IntPtr obj, double value);
    }
}
