/*
 * Binds the analog-input channel functions of the native biodaq library as static methods, each
 * taking the channel's native handle as obj. Most members are direct getter and setter pairs, and
 * the setters report an ErrorCode. The sensor description and the scale table go through managed
 * wrappers instead. These call once with a buffer sized 1024; if the native side answers
 * ErrorBufferTooSmall with the needed size in the ref argument, they reallocate to that size and
 * call exactly once more. Text and tables are converted between .NET objects and byte arrays by
 * the LordaViaApi and Utils helpers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TAiChannel
    {
        /// <summary>
        /// Each import binds by EntryPoint to the exported function of that exact name, so the C#
        /// method name can change but the EntryPoint string must match the native export;
        /// SuppressUnmanagedCodeSecurity skips the per-call security stack walk.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiChannel_getChannel")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getChannel(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getLogicalNumber")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getLogicalNumber(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiChannel_getValueRange")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ValueRange getValueRange(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setValueRange")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setValueRange(IntPtr obj, ValueRange value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getSignalType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static AiSignalType getSignalType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setSignalType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setSignalType(IntPtr obj, AiSignalType value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getBurnoutRetType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static BurnoutRetType getBurnoutRetType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setBurnoutRetType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setBurnoutRetType(IntPtr obj, BurnoutRetType value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getBurnoutRetValue")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getBurnoutRetValue(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setBurnoutRetValue")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setBurnoutRetValue(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getBurnShortRetValue")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getBurnShortRetValue(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setBurnShortRetValue")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setBurnShortRetValue(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getFilterType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static FilterType getFilterType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setFilterType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setFilterType(IntPtr obj, FilterType value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getFilterCutoffFreq")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getFilterCutoffFreq(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setFilterCutoffFreq")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setFilterCutoffFreq(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getFilterCutoffFreq1")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getFilterCutoffFreq1(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setFilterCutoffFreq1")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setFilterCutoffFreq1(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getCouplingType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static CouplingType getCouplingType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setCouplingType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setCouplingType(IntPtr obj, CouplingType value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getIepeType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IepeType getIepeType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setIepeType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setIepeType(IntPtr obj, IepeType value);

        [DllImport("biodaq", EntryPoint = "TAiChannel_getImpedanceType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ImpedanceType getImpedanceType(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setImpedanceType")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setImpedanceType(IntPtr obj, ImpedanceType value);

        public static string getSensorDescription(IntPtr obj)
        {
            // bufCnt is in-out: it tells the native call the buffer size and, on
            // ErrorBufferTooSmall, comes back holding the size needed.
            int bufCnt = 1024;
            byte[] utfx = LordaViaApi.UTFArrayAlloc(1024);
            ErrorCode errorCode = getSensorDescription(obj, ref bufCnt, utfx);
            if (errorCode == ErrorCode.ErrorBufferTooSmall)
            {
                // Example: if the first call leaves bufCnt at 2000, an array from
                // UTFArrayAlloc(2000) is passed. Only one retry is made, and its code goes to the
                // check below.
                utfx = LordaViaApi.UTFArrayAlloc(bufCnt);
                errorCode = getSensorDescription(obj, ref bufCnt, utfx);
            }
            // Any result other than Success, warnings included, yields null, so a null return
            // means the description could not be read.
            if (errorCode != ErrorCode.Success)
                return null;
            else
                return LordaViaApi.UTFArrayToString(utfx);
        }
        /// <summary>
        /// The size argument is desc.Length, the count of UTF-16 chars in the string; desc must be
        /// non-null because its Length is read.
        /// </summary>
        public static ErrorCode setSensorDescription(IntPtr obj, string desc)
        {
            byte[] utfx = LordaViaApi.StringToUTFArray(desc);
            return setSensorDescription(obj, desc.Length, utfx);
        }

        [DllImport("biodaq", EntryPoint = "TAiChannel_getSensorDescription", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity()]
        extern private static ErrorCode getSensorDescription(IntPtr obj, ref int size, byte[] utfx);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setSensorDescription", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity()]
        extern private static ErrorCode setSensorDescription(IntPtr obj, int size, byte[] utfx);


        /// <summary>
        /// Raw form of the scale table transfer; the managed overloads below pass size equal to the
        /// byte array's length.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiChannel_getScaleTable")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode getScaleTable(IntPtr obj, ref int size, byte[] buffer);

        [DllImport("biodaq", EntryPoint = "TAiChannel_setScaleTable")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setScaleTable(IntPtr obj, int size, byte[] buffer);

        /// <summary>
        /// IsFinal is meaningful only when the result is non-null; on failure it is set to false.
        /// </summary>
        public static MapFuncPiece[] getScaleTable(IntPtr obj, out bool IsFinal)
        {
            int count = 1024;
            byte[] table = new byte[1024];

            var errCode = getScaleTable(obj, ref count, table);
            if (errCode == ErrorCode.ErrorBufferTooSmall)
            {
                table = new byte[count];
                errCode = getScaleTable(obj, ref count, table);
            }
            IsFinal = false;
            // Unlike getSensorDescription and the TAoChannel version, failure is judged by
            // BioFailed rather than by equality with Success, so a code BioFailed does not count
            // as failed still yields a table.
            if (LordaViaApi.BioFailed(errCode))
                return null;
            else
            {
                // Example: a non-failing WarningScaleTableNotFinal gives IsFinal false, and
                // Success gives true.
                IsFinal = (errCode != ErrorCode.WarningScaleTableNotFinal);
                // count is the value the native call wrote back, and Utils.toMapFuncPiece takes it
                // together with the raw bytes to build the pieces.
                return Utils.toMapFuncPiece(count, table);
            }
        }

        public static ErrorCode setScaleTable(IntPtr obj, MapFuncPiece[] table)
        {
            // The byte length of the serialized table, not the number of pieces, is passed as
            // size.
            byte[] rs = Utils.toByteArray(table);
            return setScaleTable(obj, rs.Length, rs);
        }
    }
}
