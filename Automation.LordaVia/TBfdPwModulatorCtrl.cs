/*
 * Binds the TBfdPwModulatorCtrl_ entry points of the native biodaq library. It shares the buffer
 * capacity, channel map, trigger, sample clock, channel, Prepare and Release calls with
 * TBfdEcCtrl, and adds get/set pairs for samples, interval count and streaming. In place of
 * getRecord and GetData it has SetData, which passes a raw pointer to caller data for one channel.
 * Setters return an ErrorCode, and getters return their values directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    static class TBfdPwModulatorCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getBufferCapacity")]
        [SuppressUnmanagedCodeSecurity]
        public static extern Int32 getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getChannelMap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getChannelMap(IntPtr obj, Int32 count, Byte[] map);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_setChannelMap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setChannelMap(IntPtr obj, Int32 count, Byte[] map);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getTrigger")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTrigger(IntPtr obj, Int32 trigger);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getSamples")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getSamples(IntPtr obj);
        /// <summary>
        /// The int goes to native code without a range check, so only the returned ErrorCode shows
        /// whether the value was accepted.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_setSamples")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSamples(IntPtr obj, int value);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getIntervalCount")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getIntervalCount(IntPtr obj);
        /// <summary>
        /// Like the other setters, this one leaves validation to native code and reports the
        /// outcome only through the ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_setIntervalCount")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setIntervalCount(IntPtr obj, int value);

        /// <summary>
        /// Unlike the byte-returning queries elsewhere, this one returns bool. The default
        /// marshaller treats that as a 4-byte Win32 BOOL, in which any nonzero value reads as true.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getStreaming")]
        [SuppressUnmanagedCodeSecurity]
        public static extern bool getStreaming(IntPtr obj);
        /// <summary>
        /// The bool argument is likewise marshalled as a 4-byte value, with 1 for true and 0 for
        /// false.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_setStreaming")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setStreaming(IntPtr obj, bool value);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getSampleClkSrc")]
        [SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getSampleClkSrc(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_setSampleClkSrc")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSampleClkSrc(IntPtr obj, SignalDrop value);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getSampleClkRate")]
        [SuppressUnmanagedCodeSecurity]
        public static extern Double getSampleClkRate(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_setSampleClkRate")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSampleClkRate(IntPtr obj, Double value);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_getChannels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getChannels(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_Prepare")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_Release")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void Release(IntPtr obj);

        /// <summary>
        /// The caller must keep buffer pinned for the duration of the call, and ch and count are
        /// passed unchecked. Unlike GetData in the sibling classes, this call takes no timeout and
        /// no returned-count pointer.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdPwModulatorCtrl_SetData")]
        [SuppressUnmanagedCodeSecurity]
        public unsafe static extern ErrorCode SetData(IntPtr obj, Int32 ch, Int32 count, void* buffer);
    }
}
