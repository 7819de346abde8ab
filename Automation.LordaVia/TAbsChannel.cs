/*
 * Declares entry points in the native "biodaq" library for reading and writing one channel's
 * settings. Each call takes an IntPtr handle to a native channel object as its first argument.
 * Getters return the raw setting value, and setters return the ErrorCode reported by the native
 * side. Noise filtering and the two compare-enable flags cross the boundary as a Byte. Each of
 * those three flags has a public bool setter that maps true to 1 and false to 0 and then forwards
 * to the Byte extern of the same name.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TAbsChannel
    {
        #region Methods
        /// <summary>
        /// Returns the channel number held by the native object as an Int32.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getChannel(IntPtr obj);

        /// <summary>
        /// The flag comes back as a raw Byte, not a bool. Unlike the setter side, no bool
        /// conversion is provided here.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getNoiseFiltered(IntPtr obj);
        /// <summary>
        /// The (byte) cast makes overload resolution bind to the Byte extern below rather than
        /// recursing into this method.
        /// </summary>
        public static ErrorCode setNoiseFiltered(IntPtr obj, bool value)
        {
            return setNoiseFiltered(obj, (byte)(value ? 1 : 0));
        }
        /// <summary>
        /// Native setter that takes the flag as a Byte; the bool overload above funnels into it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered(IntPtr obj, Byte value);

        /// <summary>
        /// Coding type is exchanged as the CodingType enum on both the get and set side.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_getCodingType"), SuppressUnmanagedCodeSecurity]
        public static extern CodingType getCodingType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setCodingType"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCodingType(IntPtr obj, CodingType value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getBaudrate"), SuppressUnmanagedCodeSecurity]
        public static extern Baudrate getBaudrate(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setBaudrate"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setBaudrate(IntPtr obj, Baudrate value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getErrorRetType"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorRetType getErrorRetType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setErrorRetType"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setErrorRetType(IntPtr obj, ErrorRetType value);

        /// <summary>
        /// Integer value paired with the ErrorRetType setting; the two are read and written by
        /// separate calls.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_getErrorRetValue"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getErrorRetValue(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setErrorRetValue"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setErrorRetValue(IntPtr obj, Int32 value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getLatchSigEdge"), SuppressUnmanagedCodeSecurity]
        public static extern ActiveSignal getLatchSigEdge(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setLatchSigEdge"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setLatchSigEdge(IntPtr obj, ActiveSignal value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern OutSignalType getOutSignal(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutSignal(IntPtr obj, OutSignalType value);

        /// <summary>
        /// Compare value 0 and compare value 1 each have their own value get/set pair and their own
        /// enable flag.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_getCompareValue0"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getCompareValue0(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setCompareValue0"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCompareValue0(IntPtr obj, Int32 value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getCompare0Enabled"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getCompare0Enabled(IntPtr obj);
        /// <summary>
        /// Same true-to-1, false-to-0 mapping as setNoiseFiltered, forwarding to the Byte extern of
        /// the same name.
        /// </summary>
        public static ErrorCode setCompare0Enabled(IntPtr obj, bool value)
        {
            return setCompare0Enabled(obj, (byte)(value ? 1 : 0));
        }
        [DllImport("biodaq", EntryPoint = "TAbsChannel_setCompare0Enabled"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCompare0Enabled(IntPtr obj, Byte value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getCompareValue1"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getCompareValue1(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_setCompareValue1"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCompareValue1(IntPtr obj, Int32 value);

        [DllImport("biodaq", EntryPoint = "TAbsChannel_getCompare1Enabled"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getCompare1Enabled(IntPtr obj);
        /// <summary>
        /// Same bool-to-Byte forwarding as setCompare0Enabled, for compare slot 1.
        /// </summary>
        public static ErrorCode setCompare1Enabled(IntPtr obj, bool value)
        {
            return setCompare1Enabled(obj, (byte)(value ? 1 : 0));
        }
        [DllImport("biodaq", EntryPoint = "TAbsChannel_setCompare1Enabled"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCompare1Enabled(IntPtr obj, Byte value);

        /// <summary>
        /// Read-only: this class declares no setter for the latched value.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAbsChannel_getLatchedValue"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getLatchedValue(IntPtr obj);
        #endregion
    }
}
