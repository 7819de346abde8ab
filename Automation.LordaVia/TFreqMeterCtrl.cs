/*
 * Binds the native frequency-meter read into a caller-supplied Double array and the getter for its
 * channel collection pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TFreqMeterCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TFreqMeterCtrl {
		/// <summary>
		/// Only count crosses with the array, so the array must have room for count values.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TFreqMeterCtrl_Read")]
		public extern static ErrorCode Read(IntPtr obj,System.Int32 count,System.Double [] buffer);
		[DllImport("biodaq", EntryPoint = "TFreqMeterCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);
	}

}
