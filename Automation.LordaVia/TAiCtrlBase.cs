using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    /// <summary>
    /// Bindings for the analog input control base; the handle is the native control object, and
    /// getFeatures and getChannels return native pointers owned by it.
    /// </summary>
    static class TAiCtrlBase
    {
        [DllImport("biodaq", EntryPoint = "TAiCtrlBase_getFeatures")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getFeatures(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiCtrlBase_getChannels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiCtrlBase_getChannelCount")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelCount(IntPtr obj);
        /// <summary>
        /// data may be null, in which case the channel is calibrated without calibration data.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiCtrlBase_runSensorCalibration")]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode runSensorCalibration(IntPtr obj, int ch, CalibrationData* data);
        /// <summary>
        /// state must hold at least count elements; the native side writes one state per channel.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiCtrlBase_getChannelState")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode getChannelState(IntPtr obj, int count, int[] state);
    }
}
