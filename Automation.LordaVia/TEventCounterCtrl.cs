/*
 * Binds the native event-counter read, which fills a caller-supplied Int32 array, and the getter
 * for its channel collection pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TEventCounterCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TEventCounterCtrl {
		/// <summary>
		/// The array's length is not passed, so it must hold at least count elements.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TEventCounterCtrl_Read")]
		public extern static ErrorCode Read(IntPtr obj,System.Int32 count, System.Int32[] buffer);
		[DllImport("biodaq", EntryPoint = "TEventCounterCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);
	}

}
