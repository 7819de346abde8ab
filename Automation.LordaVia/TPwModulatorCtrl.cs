/*
 * Binds one native getter that returns the pulse-width modulator control's channel collection as
 * an IntPtr.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TPwModulatorCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TPwModulatorCtrl {
		[DllImport("biodaq", EntryPoint = "TPwModulatorCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);
	}

}
