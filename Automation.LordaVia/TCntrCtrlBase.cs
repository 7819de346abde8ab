/*
 * Binds the common counter-controller functions of biodaq on a native handle. These cover the
 * features and noise-filter handles, the start channel and channel count, the enabled and running
 * flags, the noise-filter block time and the measurement timeout. Flags cross the boundary as
 * bytes, and a bool overload of setEnabled converts to that byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TCntrCtrlBase
    {
        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getFeatures")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getFeatures(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getChannelStart")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getChannelStart(IntPtr obj);

        /// <summary>
        /// Setters return ErrorCode rather than throwing, so a rejected channel start shows up only
        /// in the returned code.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_setChannelStart")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setChannelStart(IntPtr obj, int value);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getChannelCount")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getChannelCount(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_setChannelCount")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setChannelCount(IntPtr obj, int value);

        /// <summary>
        /// Returns the raw byte; no bool-returning overload is bound, so callers interpret the
        /// value themselves.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getEnabled")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte getEnabled(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_setEnabled")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setEnabled(IntPtr obj, byte enabled);

        /// <summary>
        /// Only a getter is bound for the running flag.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getRunning")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte getRunning(IntPtr obj);

        /// <summary>
        /// Time values are doubles forwarded unchanged, with units set by the native library.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getNoiseFilterBlockTime")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getNoiseFilterBlockTime(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_setNoiseFilterBlockTime")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setNoiseFilterBlockTime(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getNoiseFilter")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getNoiseFilter(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_getMeasurementTimeout")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getMeasurementTimeout(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCntrCtrlBase_setMeasurementTimeout")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setMeasurementTimeout(IntPtr obj, double value);

        /// <summary>
        /// true becomes 1 and false becomes 0; with a byte argument, the extern overload is chosen
        /// instead.
        /// </summary>
        public static ErrorCode setEnabled(IntPtr obj, bool enabled)
        {
            return setEnabled(obj, (byte)(enabled ? 1 : 0));
        }
    }
}
