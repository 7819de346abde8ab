/*
 * Binds the native instant analog-output write, which takes a channel start and count plus raw and
 * scaled data as unmanaged pointers that the caller must keep valid during the call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TInstantAoCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TInstantAoCtrl {
		[DllImport("biodaq", EntryPoint = "TInstantAoCtrl_WriteAny")]
		public extern unsafe static ErrorCode WriteAny(IntPtr obj,System.Int32 chStart,System.Int32 chCount,void* dataRaw,double* dataScaled);
	}
}
