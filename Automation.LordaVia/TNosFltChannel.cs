/*
 * Wraps the biodaq entry points for a noise-filter channel: reading its channel number, and
 * reading or setting its enabled flag as a byte.
 */
#pragma warning disable 1591 // Ignore "Missing XML Comment" warnings for the code

using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    internal static class TNosFltChannel
    {
        // Property NosfltChannel::Channel
        [DllImport("biodaq", EntryPoint = "TNosFltChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int        getChannel(IntPtr obj);

        // Property NosfltChannel::Enabled
        [DllImport("biodaq", EntryPoint = "TNosFltChannel_getEnabled"), SuppressUnmanagedCodeSecurity]
        public static extern byte       getEnabled(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TNosFltChannel_setEnabled"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode  setEnabled(IntPtr obj, byte value);
        /// <summary>
        /// Lets callers pass a bool: true is sent as 1 and false as 0 through the byte overload
        /// above.
        /// </summary>
        public static ErrorCode setEnabled(IntPtr obj, bool value)
        {
            return setEnabled(obj, (byte)(value ? 1 : 0));
        }
    }
}
