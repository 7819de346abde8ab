/*
 * Binds native getters and setters for a scan clock's source, rate and scan count. Source crosses
 * as a SignalDrop value, rate as a double and count as an Int32.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TScanClock
	[SuppressUnmanagedCodeSecurity]
	internal static class TScanClock {
		[DllImport("biodaq", EntryPoint = "TScanClock_getSource")]
		public extern static SignalDrop getSource(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanClock_setSource")]
		public extern static ErrorCode setSource(IntPtr obj, SignalDrop value);
		/// <summary>
		/// Getters return the value with no error channel; only the setters report an ErrorCode.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TScanClock_getRate")]
		public extern static double getRate(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanClock_setRate")]
		public extern static ErrorCode setRate(IntPtr obj, double value);
		[DllImport("biodaq", EntryPoint = "TScanClock_getScanCount")]
		public extern static System.Int32 getScanCount(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanClock_setScanCount")]
		public extern static ErrorCode setScanCount(IntPtr obj, System.Int32 value);
	}

}
