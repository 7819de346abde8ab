/*
 * Binds the buffered analog-input controller of biodaq. This covers the run-control calls Prepare,
 * RunOnce, Start, Stop and Release, the buffer status and data reads, and accessors for the
 * buffer, scan channel, clocks, triggers and the streaming flag. Accessors returning IntPtr hand
 * back native handles of sub-objects, which are then passed as obj to the matching wrappers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TBufferedAiCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_Prepare")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_RunOnce")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode RunOnce(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_Start")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Start(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_Stop")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Stop(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_Release")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static void Release(IntPtr obj);

        /// <summary>
        /// The status comes back as a raw byte rather than a marshaled bool, and count and offset
        /// come back through out parameters.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_GetBufferStatus")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte GetBufferStatus(IntPtr obj,
            out int count, out int offset);

        /// <summary>
        /// buffer is a raw pointer, so the caller must pass pinned or unmanaged memory that stays
        /// valid for the whole call and holds what count and dt require; nothing on the managed
        /// side checks its size.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_GetData")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static unsafe ErrorCode GetData(IntPtr obj, int dt, int count, void* buffer);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getBuffer")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getBuffer(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getBufferCapacity")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getScanChannel")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getScanChannel(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getConvertClock")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getConvertClock(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getScanClock")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getScanClock(IntPtr obj);

        /// <summary>
        /// The int argument selects which trigger's native handle is returned.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getTrigger")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getTrigger(IntPtr obj, int trigger);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_getStreaming")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte getStreaming(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAiCtrl_setStreaming")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setStreaming(IntPtr obj, byte value);

        /// <summary>
        /// Maps true to 1 and false to 0 for the byte import; overload resolution picks this method
        /// for a bool argument and the extern one for a byte.
        /// </summary>
        public static ErrorCode setStreaming(IntPtr obj, bool value)
        {
            return setStreaming(obj, (byte)(value ? 1 : 0));
        }
    }
}
