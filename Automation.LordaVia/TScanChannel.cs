/*
 * Binds native getters and setters for a scan's start channel, channel count, interval count and
 * samples, all passed as Int32. Values go straight to the native side; nothing here checks that
 * start and count fit together, so any rejection comes back only as the returned ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TScanChannel
	[SuppressUnmanagedCodeSecurity]
	internal static class TScanChannel {
		[DllImport("biodaq", EntryPoint = "TScanChannel_getChannelStart")]
		public extern static System.Int32 getChannelStart(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanChannel_setChannelStart")]
		public extern static ErrorCode setChannelStart(IntPtr obj, System.Int32 value);
		[DllImport("biodaq", EntryPoint = "TScanChannel_getChannelCount")]
		public extern static System.Int32 getChannelCount(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanChannel_setChannelCount")]
		public extern static ErrorCode setChannelCount(IntPtr obj, System.Int32 value);
		[DllImport("biodaq", EntryPoint = "TScanChannel_getIntervalCount")]
		public extern static System.Int32 getIntervalCount(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanChannel_setIntervalCount")]
		public extern static ErrorCode setIntervalCount(IntPtr obj, System.Int32 value);
		/// <summary>
		/// Samples is set on its own; no relation between it and the interval count is enforced
		/// here.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TScanChannel_getSamples")]
		public extern static System.Int32 getSamples(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TScanChannel_setSamples")]
		public extern static ErrorCode setSamples(IntPtr obj, System.Int32 value);
	}

}
