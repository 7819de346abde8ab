/*
 * Declares the TBfdPwMeterCtrl_ entry points of the native biodaq library with the same member set
 * and signatures as TBfdEcCtrl, binding only to different export names. Each call takes the
 * control handle first. Getters return their values directly, setters and Prepare return an
 * ErrorCode, and GetData passes raw pointers, so callers need an unsafe context.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    static class TBfdPwMeterCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getBufferCapacity")]
        [SuppressUnmanagedCodeSecurity]
        public static extern Int32 getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getChannelMap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getChannelMap(IntPtr obj, Int32 count, Byte[] map);

        /// <summary>
        /// The array is pinned and passed as is. Setting returns an ErrorCode, while getChannelMap
        /// above returns void and reports no status.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_setChannelMap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setChannelMap(IntPtr obj, Int32 count, Byte[] map);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getTrigger")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTrigger(IntPtr obj, Int32 trigger);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getRecord")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getRecord(IntPtr obj);

        /// <summary>
        /// SignalDrop comes back as the raw native enum value, with no validation.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getSampleClkSrc")]
        [SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getSampleClkSrc(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_setSampleClkSrc")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSampleClkSrc(IntPtr obj, SignalDrop value);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getSampleClkRate")]
        [SuppressUnmanagedCodeSecurity]
        public static extern Double getSampleClkRate(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_setSampleClkRate")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSampleClkRate(IntPtr obj, Double value);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_getChannels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getChannels(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_Prepare")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode Prepare(IntPtr obj);

        /// <summary>
        /// Release returns void, so nothing here reports whether the native call succeeded.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_Release")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void Release(IntPtr obj);

        /// <summary>
        /// The returned and startTime arguments are passed as raw pointers, so the caller supplies
        /// addresses of locals or pinned fields. The timeout is forwarded unconverted.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwMeterCtrl_GetData")]
        [SuppressUnmanagedCodeSecurity]
        public unsafe static extern ErrorCode GetData(IntPtr obj, Int32 ch, Int32 count, void* buffer, Int32 timeout, Int32* returned, Double* startTime);
    }
}
