/*
 * Binds the analog-output channel functions of biodaq as static methods on a native channel
 * handle: the channel number, value range, the external reference values for bipolar and unipolar
 * output, and the scale table. The scale-table wrapper reads through a 1024-byte buffer. On
 * ErrorBufferTooSmall it retries once at the size the native call reports, then converts the bytes
 * with Utils.toMapFuncPiece; writing goes the other way, through Utils.toByteArray.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TAoChannel
    {
        [DllImport("biodaq", EntryPoint = "TAoChannel_getChannel")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getChannel(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAoChannel_getValueRange")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ValueRange getValueRange(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAoChannel_setValueRange")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setValueRange(IntPtr obj, ValueRange value);

        [DllImport("biodaq", EntryPoint = "TAoChannel_getExtRefBipolar")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getExtRefBipolar(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAoChannel_setExtRefBipolar")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setExtRefBipolar(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TAoChannel_getExtRefUnipolar")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static double getExtRefUnipolar(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TAoChannel_setExtRefUnipolar")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setExtRefUnipolar(IntPtr obj, double value);

        [DllImport("biodaq", EntryPoint = "TAoChannel_getScaleTable")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode getScaleTable(IntPtr obj, ref int size, byte[] buffer);

        [DllImport("biodaq", EntryPoint = "TAoChannel_setScaleTable")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode setScaleTable(IntPtr obj, int size, byte[] buffer);

        public static MapFuncPiece[] getScaleTable(IntPtr obj)
        {
            int count = 1024;
            byte[] table = new byte[1024];

            var errCode = getScaleTable(obj, ref count, table);
            // count comes back as the needed byte size; for example, 3000 makes a 3000-byte array
            // for the single retry.
            if (errCode == ErrorCode.ErrorBufferTooSmall)
            {
                table = new byte[count];
                errCode = getScaleTable(obj, ref count, table);
            }
            // Only an exact Success gives a table; any other code, a warning included, returns
            // null, unlike TAiChannel.getScaleTable, which tests BioFailed.
            if (errCode != ErrorCode.Success)
                return null;
            else
                return Utils.toMapFuncPiece(count, table);
        }
        public static ErrorCode setScaleTable(IntPtr obj, MapFuncPiece[] table)
        {
            // Passes the serialized byte length as size.
            byte[] rs = Utils.toByteArray(table);
            return setScaleTable(obj, rs.Length, rs);
        }
    }
}
