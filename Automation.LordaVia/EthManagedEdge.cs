using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Ethernet device edge.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct EthManagedEdge
    {
        /// <summary>
        /// The name of the device edge.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LordaViaApi.ETH_EDGE_STR_MAX_LEN)]
        public string  EdgeName;
        /// <summary>
        /// The account of the edge service.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LordaViaApi.ETH_EDGE_STR_MAX_LEN)]
        public string  Account;
        /// <summary>
        /// The password for the edge.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LordaViaApi.ETH_EDGE_STR_MAX_LEN)]
        public string  Access;
    }

    /// <summary>
    /// Byte form of EthManagedEdge; fields map by position, so keep the name, account and access
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct EthManagedEdgeUTF16
    {
        /// <summary>
        /// 512 bytes = 256 UTF-16 units, the same capacity as the 256-character strings above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] EdgeName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] EdgeAccount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] EdgeAccess;
    }

    /// <summary>
    /// Same field order as the UTF16 variant; only the character width differs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct EthManagedEdgeUTF32
    {
        /// <summary>
        /// 1024 bytes = 256 four-byte units, keeping the 256-character capacity.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] EdgeName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] EdgeAccount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] EdgeAccess;
    }
}
