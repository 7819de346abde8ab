/*
 * Binds native digital-output writes and readbacks at port and bit level. Port calls pass a byte
 * array without its length, and bit calls pass the port and bit indexes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TInstantDoCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TInstantDoCtrl {
		[DllImport("biodaq", EntryPoint = "TInstantDoCtrl_WriteAny")]
		public extern static ErrorCode WriteAny(IntPtr obj,System.Int32 portStart,System.Int32 portCount,byte[] buffer);
		[DllImport("biodaq", EntryPoint = "TInstantDoCtrl_ReadAny")]
		public extern static ErrorCode ReadAny(IntPtr obj,System.Int32 portStart,System.Int32 portCount, byte[] buffer);
		/// <summary>
		/// WriteBit passes the bit value in as a Byte, while ReadBit returns it through an out Byte
		/// so the ErrorCode stays the return value.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantDoCtrl_WriteBit")]
		public extern static ErrorCode WriteBit(IntPtr obj, System.Int32 port, System.Int32 bit, System.Byte data);
		[DllImport("biodaq", EntryPoint = "TInstantDoCtrl_ReadBit")]
		public extern static ErrorCode ReadBit(IntPtr obj,System.Int32 port,System.Int32 bit, out System.Byte data);
	}

}
