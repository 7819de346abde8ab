/*
 * Binds the TBfdEcCtrl_ entry points of the native biodaq library for one control object, which
 * every call addresses through the handle passed first. Configuration is read and written through
 * get/set pairs whose setters return ErrorCode. Prepare returns an ErrorCode while Release returns
 * nothing. GetData hands native code raw pointers to a caller buffer and to two result slots.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    static class TBfdEcCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getBufferCapacity")]
        [SuppressUnmanagedCodeSecurity]
        public static extern Int32 getBufferCapacity(IntPtr obj);

        /// <summary>
        /// A byte[] is blittable, so the marshaller pins it and native writes land directly in the
        /// caller's array. The count is passed separately and is not compared with map.Length here.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getChannelMap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getChannelMap(IntPtr obj, Int32 count, Byte[] map);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_setChannelMap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setChannelMap(IntPtr obj, Int32 count, Byte[] map);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getTrigger")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTrigger(IntPtr obj, Int32 trigger);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getRecord")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getRecord(IntPtr obj);

        /// <summary>
        /// The result is taken as a SignalDrop value with no check that the enum names it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getSampleClkSrc")]
        [SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getSampleClkSrc(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_setSampleClkSrc")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSampleClkSrc(IntPtr obj, SignalDrop value);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getSampleClkRate")]
        [SuppressUnmanagedCodeSecurity]
        public static extern Double getSampleClkRate(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_setSampleClkRate")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSampleClkRate(IntPtr obj, Double value);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_getChannels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getChannels(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_Prepare")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_Release")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void Release(IntPtr obj);

        /// <summary>
        /// This call needs an unsafe context. The caller must keep buffer pinned, for example with
        /// fixed, for the whole call, and returned and startTime must point at valid Int32 and
        /// Double storage. The element type behind buffer is not stated by this signature.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdEcCtrl_GetData")]
        [SuppressUnmanagedCodeSecurity]
        public unsafe static extern ErrorCode GetData(IntPtr obj, Int32 ch, Int32 count, void* buffer, Int32 timeout, Int32* returned, Double* startTime);
    }
}
