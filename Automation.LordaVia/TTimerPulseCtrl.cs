using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TTimerPulseCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TTimerPulseCtrl {
		/// <summary>
		/// Returns the channel collection handle, which stays owned by the driver.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TTimerPulseCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);
	}

}
