/*
 * Binds the native up/down counter control in the biodaq library: it starts and stops snap events,
 * loads compare values per channel, resets counts, reads values into a caller array and returns
 * its channel collection. Each call takes the control's IntPtr first.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TUdCounterCtrl
    {
        /// <summary>
        /// The EventId of the snap source is marshaled as its underlying integer.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_SnapStart"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode SnapStart (IntPtr obj, EventId srcId);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_SnapStop"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode SnapStop (IntPtr obj, EventId srcId);

        /// <summary>
        /// An int array is blittable, so it is pinned and native code gets a pointer to its first
        /// element. The count must not exceed table.Length.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_CompareAppendTable"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode CompareAppendTable (IntPtr obj, int channel, int count, int[] table);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_CompareSetTable"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode CompareSetTable (IntPtr obj, int channel, int count, int[] table);

        /// <summary>
        /// The interval variants describe compare values by start, increment and count instead of
        /// an array, so nothing is pinned.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_CompareAppendInterval"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode CompareAppendInterval (IntPtr obj, int channel, int start,
                                                                                int increment, int count);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_CompareSetInterval"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode CompareSetInterval (IntPtr obj, int channel, int start,
                                                                                    int increment, int count);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_CompareClear"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode CompareClear (IntPtr obj, int channel);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_ValueReset"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode ValueReset (IntPtr obj);

        /// <summary>
        /// Native code writes into buffer through the pinned pointer, so buffer must hold at least
        /// count ints.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_Read"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode Read (IntPtr obj, int count, int[] buffer);

        /// <summary>
        /// Returns a raw native pointer; nothing here wraps or frees it.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_getChannels"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getChannels (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_getCcpDatCtrlCodeEnabled"), SuppressUnmanagedCodeSecurity]
        public static extern byte getCcpDatCtrlCodeEnabled(IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdCounterCtrl_setCcpDatCtrlCodeEnabled"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCcpDatCtrlCodeEnabled (IntPtr obj, byte value);

        /// <summary>
        /// The byte cast selects the extern, mapping true to 1 and false to 0.
        /// </summary>
        public static ErrorCode setCcpDatCtrlCodeEnabled (IntPtr obj, bool value)
        {
            return setCcpDatCtrlCodeEnabled (obj, (byte) (value ? 1 : 0));
        }
    }
}
