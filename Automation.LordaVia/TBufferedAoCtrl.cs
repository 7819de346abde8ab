/*
 * Binds the buffered analog-output controller of biodaq, in the same shape as the input
 * controller. It covers the run-control calls, buffer status, writing samples with SetData, and
 * handles for the buffer, scan channel, convert clock and triggers, plus the streaming flag. Here
 * Stop takes an int action argument that is passed through unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TBufferedAoCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_Prepare")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_RunOnce")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode RunOnce(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_Start")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Start(IntPtr obj);

        /// <summary>
        /// action is forwarded as a bare int with no managed validation.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_Stop")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Stop(IntPtr obj, int action);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_Release")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static void Release(IntPtr obj);

        /// <summary>
        /// Status is a raw byte, and count and offset return through out parameters.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_GetBufferStatus")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte GetBufferStatus(IntPtr obj,
            out int count, out int offset);

        /// <summary>
        /// Writes from a raw pointer: the memory must be pinned or unmanaged and stay valid for the
        /// call, holding what count and dt require, since nothing here checks it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_SetData")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static unsafe ErrorCode SetData(IntPtr obj, int dt, int count, void *buffer);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_getBuffer")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getBuffer(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_getBufferCapacity")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_getScanChannel")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getScanChannel(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_getConvertClock")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getConvertClock(IntPtr obj);

        /// <summary>
        /// The int argument picks which trigger's native handle is returned.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_getTrigger")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getTrigger(IntPtr obj, int trigger);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_getStreaming")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte getStreaming(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedAoCtrl_setStreaming")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setStreaming(IntPtr obj, byte value);

        /// <summary>
        /// Converts true to 1 and false to 0 for the byte-valued native setter; a byte argument
        /// selects the extern overload instead.
        /// </summary>
        public static ErrorCode setStreaming(IntPtr obj, bool value)
        {
            return setStreaming(obj, (byte)(value ? 1 : 0));
        }
    }
}
