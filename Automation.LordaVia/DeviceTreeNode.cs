using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DeviceTreeNodeUTF16
    {
        public int DeviceNumber;                // Device number
        /// <summary>
        /// Always exactly 8 ints inline; a shorter managed array cannot be marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] ModulesIndex;              // Device ModulesIndex
        /// <summary>
        /// 128 bytes hold 64 UTF-16 code units of description text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Description;              // Device Description
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DeviceTreeNodeUTF32
    {
        public int DeviceNumber;                // Device number
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] ModulesIndex;              // Device ModulesIndex
        /// <summary>
        /// 256 bytes hold the same 64 characters at 4 bytes each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] Description;              // Device Description
    }
}
