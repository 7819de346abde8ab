/*
 * Binds one native getter that returns the one-shot control's channel collection as an unmanaged
 * IntPtr.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TOneShotCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TOneShotCtrl {
		[DllImport("biodaq", EntryPoint = "TOneShotCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);
	}

}
