/*
 * Wraps native driver calls that pass text, so managed callers can use strings and StringBuilders.
 * Text crosses the boundary as byte buffers whose character width follows the platform: 4-byte
 * UTF-32 where Environment reports Unix, 2-byte UTF-16 elsewhere. The private extern declarations
 * take byte arrays. Most public overloads of the same name allocate those arrays with
 * UTFArrayAlloc, call the native function and, on success, decode the result with
 * UTFArrayToString, or encode input with a NUL terminator. AdxQueryActiveManagedEdge instead
 * manages an unmanaged buffer, enlarging it once when the driver reports it too small.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Automation.LordaVia
{
    /// <summary>
    /// Provides static helper methods, mostly for cross-platform capability improving.
    /// </summary>
    public static partial class LordaViaApi
    {
        /// <summary>
        /// Description lengths are in characters, and the extern buffers reserve four bytes per
        /// character, the wider of the two encodings used.
        /// </summary>
        public const int DEVICE_DESC_MAX_LEN = 64;
        public const int VALUE_RANGE_DESC_MAX_LEN = 256;
        public const int SIGNAL_DROP_DESC_MAX_LEN = 256;
        public const int ETH_EDGE_STR_MAX_LEN = 256;

        public const int MAX_AI_CH_COUNT = 128;
        public const int MAX_AO_CH_COUNT = 128;
        public const int MAX_DIO_PORT_COUNT = 32;
        public const int MAX_CNTR_CH_COUNT = 8;
        public const int MAX_TRIG_COUNT = 4;
        public const int MAX_DIO_TRIG_COUNT = 2;

        #region Imported Methods

        /// <summary>
        /// The description array is filled by the native side, and the public wrapper below
        /// allocates DEVICE_DESC_MAX_LEN characters for it.
        /// </summary>
        [DllImport("biodaq", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode AdxDeviceGetLinkageInfo(
            Int32 deviceParent,
            Int32 index,
            out Int32 deviceNumber,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = DEVICE_DESC_MAX_LEN * 4), Out]
            byte[] utfx,
            out Int32 subDeviceCount
            );

        [DllImport("biodaq", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode AdxGetValueRangeInformation(
             ValueRange type,
             Int32 bufferSize,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = VALUE_RANGE_DESC_MAX_LEN * 4), Out]
             byte[] utfx,
             out MathInterval range,
             out ValueUnit unit
             );

        [DllImport("biodaq", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode AdxGetSignalConnectionInformation(
             SignalDrop sig,
             Int32 bufferSize,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = SIGNAL_DROP_DESC_MAX_LEN * 4), Out]
             byte[] utfx,
             out SignalPosition position
             );

        /// <summary>
        /// The type name goes in and the text comes out as raw bytes, with the public overloads
        /// doing the encoding and decoding.
        /// </summary>
        [DllImport("biodaq", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode AdxEnumToString(
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1), In] byte[] enumTypeName,
             Int32 enumValue,
             Int32 enumStringLength,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = 256 * 4), Out]
             byte[] utfx
             );

        [DllImport("biodaq", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode AdxStringToEnum(
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1), In] byte[] utfTypeName,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1), In] byte[] utfEnumString,
             out Int32 enumValue
             );

        /// <summary>
        /// Exposed directly because it passes only numbers, with no text to convert.
        /// </summary>
        [DllImport("biodaq")]
        [SuppressUnmanagedCodeSecurity]
        public static extern double AdxTranslateTemperatureScale(TemperatureDegree degreeType, double degreeCelsius);

        [DllImport("biodaq")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void AdxUnloadIdleDrivers();

        /// <summary>
        /// The wrapper reads count back after the call, both to resize the buffer and as the number
        /// of entries to decode.
        /// </summary>
        [DllImport("biodaq")]
        [SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode AdxQueryActiveManagedEdge(
             ref Int32 count, IntPtr edges
             );

        #endregion

        /// <summary>
        /// Only codes at or above 0xC0000000 count as failure, so 0xC0000005 fails while 0x80000000
        /// does not. The unchecked cast reads the enum as an unsigned value.
        /// </summary>
        public static bool BioFailed(ErrorCode err)
        {
            return (unchecked((uint)err >= 0xC0000000u));
        }

        public static ErrorCode AdxDeviceGetLinkageInfo(
            Int32 deviceParent,
            Int32 index,
            out Int32 deviceNumber,
            StringBuilder description,
            out Int32 subDeviceCount
            )
        {
            // Allocates DEVICE_DESC_MAX_LEN characters, that is 256 bytes under Unix or 128
            // elsewhere, whatever the caller's StringBuilder capacity.
            byte[] desc = UTFArrayAlloc(DEVICE_DESC_MAX_LEN);
            ErrorCode err = AdxDeviceGetLinkageInfo(
                  deviceParent,
                  index,
                  out deviceNumber,
                  desc,
                  out subDeviceCount
                  );
            // Text is appended, not assigned, so anything already in the StringBuilder is kept. A
            // null builder just skips the decode.
            if (err == ErrorCode.Success && description != null)
            {
                description.Append(UTFArrayToString(desc));
            }
            return err;
        }

        public static ErrorCode AdxGetValueRangeInformation(
             ValueRange type,
             Int32 bufferSize,
             StringBuilder description,
             out MathInterval range,
             out ValueUnit unit
             )
        {
            // bufferSize is halved to get a character count, and the allocated byte length is what
            // goes to the driver. For example, bufferSize 256 gives 128 characters, which is 512
            // bytes under Unix or 256 elsewhere.
            byte[] desc = UTFArrayAlloc(bufferSize / 2);
            ErrorCode err = AdxGetValueRangeInformation(
                  type,
                  desc.Length,
                  desc,
                  out range,
                  out unit
                  );
            if (err == ErrorCode.Success && description != null)
            {
                description.Append(UTFArrayToString(desc));
            }
            return err;
        }

        public static ErrorCode AdxGetSignalConnectionInformation(
             SignalDrop sig,
             Int32 bufferSize,
             StringBuilder description,
             out SignalPosition position
             )
        {
            // Same sizing as the value range call: bufferSize / 2 characters, sent as the array's
            // byte length.
            byte[] desc = UTFArrayAlloc(bufferSize / 2);
            ErrorCode err = AdxGetSignalConnectionInformation(
                  sig,
                  desc.Length,
                  desc,
                  out position
                  );
            if (err == ErrorCode.Success && description != null)
            {
                description.Append(UTFArrayToString(desc));
            }
            return err;
        }

        /// <summary>
        /// The type name is sent as raw UTF-32 or UTF-16 bytes matching the platform's native
        /// character width, ended with a NUL character.
        /// </summary>
        public static ErrorCode AdxEnumToString(
             string enumTypeName,
             Int32 enumValue,
             Int32 enumStringLength,
             StringBuilder sbuf
             )
        {
            byte[] tn;
            if (IsUnixPlatform())
            {
                //utfxchar == uint32
                tn = Encoding.UTF32.GetBytes(enumTypeName + "\0");
            }
            else
            {
                tn = Encoding.Unicode.GetBytes(enumTypeName + "\0");
            }
            // enumStringLength is a character count, and the output buffer gets that many
            // characters in the platform's width.
            byte[] es = UTFArrayAlloc(enumStringLength);
            ErrorCode err = AdxEnumToString(tn, enumValue, enumStringLength, es);
            if (err == ErrorCode.Success && sbuf != null)
            {
                sbuf.Append(UTFArrayToString(es));
            }
            return err;
        }

        public static string AdxEnumToString(Enum value)
        {
            // Uses the enum type's simple name, without namespace, as the native type key.
            return LordaViaApi.AdxEnumToString(value.GetType().Name, Convert.ToInt32(value));
        }

        public static string AdxEnumToString(string typeName, Int32 value)
        {
            StringBuilder sbuf = new StringBuilder(256);
            // Any result other than Success falls back to the number's decimal text, so value 7
            // gives "7".
            if (LordaViaApi.AdxEnumToString(typeName, value, 256, sbuf) != ErrorCode.Success)
            {
                return value.ToString();
            }
            return sbuf.ToString();
        }

        public static ErrorCode AdxStringToEnum(
             string enumTypeName,
             string enumString,
             out Int32 enumValue
             )
        {
            // Both strings get a NUL terminator and the platform's character width, as the type
            // name does in AdxEnumToString.
            byte[] tn, es;
            if (IsUnixPlatform())
            {
                //utfxchar == uint32
                tn = Encoding.UTF32.GetBytes(enumTypeName + "\0");
                es = Encoding.UTF32.GetBytes(enumString + "\0");
            }
            else
            {
                tn = Encoding.Unicode.GetBytes(enumTypeName + "\0");
                es = Encoding.Unicode.GetBytes(enumString + "\0");
            }
            return AdxStringToEnum(tn, es, out enumValue);
        }

        public static List<EthManagedEdge> AdxQueryActiveManagedEdge()
        {
            // Entry size must match the native layout for the platform's character width, since
            // entries are stepped through by this size below.
            Int32 entrySize;
            if (IsUnixPlatform())
            {
                entrySize = Marshal.SizeOf(typeof(EthManagedEdgeUTF32));
            }
            else
            {
                entrySize = Marshal.SizeOf(typeof(EthManagedEdgeUTF16));
            }
            // Starts with room for 16 entries. If the driver answers ErrorBufferTooSmall, the
            // buffer is freed, reallocated for the count it returned, and the call is made a
            // second time.
            Int32 count = 16;
            IntPtr edges = Marshal.AllocHGlobal(count * entrySize);
            ErrorCode err = AdxQueryActiveManagedEdge(ref count, edges);
            if (err == ErrorCode.ErrorBufferTooSmall)
            {
                Marshal.FreeHGlobal(edges);
                edges = Marshal.AllocHGlobal(count * entrySize);
                err = AdxQueryActiveManagedEdge(ref count, edges);
            }
            // There is no third attempt: if the call still does not succeed, the buffer is freed
            // and null is returned.
            if (err != ErrorCode.Success)
            {
                Marshal.FreeHGlobal(edges);
                return null;
            }

            List<EthManagedEdge> list = new List<EthManagedEdge>();
            for (int i = 0; i < count; i++)
            {
                // Entry i starts i * entrySize bytes past the buffer start, and the 64-bit cast
                // keeps the address from being cut to 32 bits.
                IntPtr pEntry = new IntPtr((Int64)edges + i * entrySize);
                EthManagedEdge edge;
                if (IsUnixPlatform())
                {
                    EthManagedEdgeUTF32 utfx = (EthManagedEdgeUTF32)Marshal.PtrToStructure(pEntry, typeof(EthManagedEdgeUTF32));
                    edge.EdgeName = UTFArrayToString(utfx.EdgeName);
                    edge.Account = UTFArrayToString(utfx.EdgeAccount);
                    edge.Access = UTFArrayToString(utfx.EdgeAccess);
                }
                else
                {
                    EthManagedEdgeUTF16 utfx = (EthManagedEdgeUTF16)Marshal.PtrToStructure(pEntry, typeof(EthManagedEdgeUTF16));
                    edge.EdgeName = UTFArrayToString(utfx.EdgeName);
                    edge.Account = UTFArrayToString(utfx.EdgeAccount);
                    edge.Access = UTFArrayToString(utfx.EdgeAccess);
                }
                list.Add(edge);
            }
            // The strings were already copied into managed values, so the buffer can be freed
            // before the list is returned.
            Marshal.FreeHGlobal(edges);

            return list;
        }

        internal static bool IsUnixPlatform()
        {
            return (Environment.OSVersion.Platform == PlatformID.Unix);
        }

        /// <summary>
        /// Converts a character count to a byte count: 64 characters give 256 bytes under Unix and
        /// 128 elsewhere.
        /// </summary>
        internal static byte[] UTFArrayAlloc(Int32 charCount)
        {
            int byteCount = charCount;
            if (IsUnixPlatform())
            {
                byteCount *= 4;
            }
            else
            {
                byteCount *= 2;
            }
            return new byte[byteCount];
        }

        internal static string UTFArrayToString(byte[] utfx)
        {
            string str;
            if (IsUnixPlatform())
            {
                str = Encoding.UTF32.GetString(utfx);
            }
            else
            {
                str = Encoding.Unicode.GetString(utfx);
            }
            // The whole buffer is decoded first, then cut at the first NUL so unused trailing
            // characters are dropped. Text with no NUL is kept whole.
            int index = str.IndexOf('\0');
            if (index >= 0)
            {
                str = str.Remove(index);
            }
            return str;
        }

        /// <summary>
        /// A null string gives a null array instead of an empty one. The text ends with a NUL
        /// character, as the native side reads it up to the terminator.
        /// </summary>
        internal static byte[]StringToUTFArray(string s)
        {
            byte[] utfx = null;
            if (s != null)
            {
                if (IsUnixPlatform())
                {
                    utfx = Encoding.UTF32.GetBytes(s + "\0");
                }
                else
                {
                    utfx = Encoding.Unicode.GetBytes(s + "\0");
                }
            }
            return utfx;
        }
    }
}
