/*
 * Binds the per-channel settings of biodaq's digital-input interrupt channels on a native handle:
 * the channel number, the enabled and gated flags held as bytes, and the trigger edge as an
 * ActiveSignal. The bool overloads convert to the byte that the native setters take.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TDiintChannel
    {
        [DllImport("biodaq", EntryPoint = "TDiintChannel_getChannel")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getChannel(IntPtr obj);

        //Signal enabled
        [DllImport("biodaq", EntryPoint = "TDiintChannel_getEnabled")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte getEnabled(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TDiintChannel_setEnabled")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setEnabled(IntPtr obj, byte value);

        /// <summary>
        /// true maps to 1 and false to 0; a byte argument selects the extern overload instead.
        /// </summary>
        public static ErrorCode setEnabled(IntPtr obj, bool value)
        {
            return setEnabled(obj, (byte)(value ? 1 : 0));
        }

        //Signal Gated
        [DllImport("biodaq", EntryPoint = "TDiintChannel_getGated")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte getGated(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TDiintChannel_setGated")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setGated(IntPtr obj, byte value);

        /// <summary>
        /// Same conversion as setEnabled, applied to the gated flag.
        /// </summary>
        public static ErrorCode setGated(IntPtr obj, bool value)
        {
            return setGated(obj, (byte)(value ? 1 : 0));
        }

        //Signal Trigger Edge
        [DllImport("biodaq", EntryPoint = "TDiintChannel_getTrigEdge")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ActiveSignal getTrigEdge(IntPtr obj);

        /// <summary>
        /// The ActiveSignal value is forwarded as is, and any rejection comes back in the
        /// ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDiintChannel_setTrigEdge")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setTrigEdge(IntPtr obj, ActiveSignal value);
    }
}
