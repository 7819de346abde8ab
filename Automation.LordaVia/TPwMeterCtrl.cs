/*
 * Binds the pulse-width meter's channel getter and its read, which writes count PulseWidth values
 * through an unmanaged pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TPwMeterCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TPwMeterCtrl {
		[DllImport("biodaq", EntryPoint = "TPwMeterCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);

		/// <summary>
		/// The caller must pin the buffer for count entries, and PulseWidth must match the native
		/// layout.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TPwMeterCtrl_Read")]
		public extern unsafe static ErrorCode Read(IntPtr obj, System.Int32 count, PulseWidth* buffer);
	}

}
