using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TAbsCounterCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TAbsCounterCtrl {
		/// <summary>
		/// The buffer must hold at least count elements, because native code writes into the pinned
		/// array.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TAbsCounterCtrl_Read")]
		public extern static ErrorCode Read(IntPtr obj,System.Int32 count, System.Int32[] buffer);
		[DllImport("biodaq", EntryPoint = "TAbsCounterCtrl_StatusRead")]
		public extern static ErrorCode StatusRead(IntPtr obj,System.Int32 count, System.Int32[] buffer);
		[DllImport("biodaq", EntryPoint = "TAbsCounterCtrl_getChannels")]
		public extern static IntPtr getChannels(IntPtr obj);
	}

}
