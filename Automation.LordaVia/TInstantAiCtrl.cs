/*
 * Binds the native instant analog-input read, its cold-junction pointer getter and the
 * auto-convert settings for clock rate, first channel and channel count. ReadAny writes results
 * through unmanaged pointers, while the settings are plain getter and setter pairs whose setters
 * report failure only through an ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TInstantAiCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TInstantAiCtrl {
		/// <summary>
		/// raw and scaled are unmanaged pointers, so the caller must pin or allocate both buffers
		/// and keep them valid for the call; raw is void*, so its element type is not fixed by this
		/// signature.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_ReadAny")]
		public extern unsafe static ErrorCode ReadAny(IntPtr obj,System.Int32 chStart,System.Int32 chCount,void* raw,double* scaled);
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_getCjc")]
		public extern static IntPtr getCjc(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_getAutoConvertClockRate")]
		public extern static System.Double getAutoConvertClockRate(IntPtr obj);
		/// <summary>
		/// Rate, channel start and channel count are set by independent calls; the native side
		/// receives each value alone, with no combined check on the managed side.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_setAutoConvertClockRate")]
		public extern static ErrorCode setAutoConvertClockRate(IntPtr obj, System.Double value);
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_getAutoConvertChannelStart")]
		public extern static System.Int32 getAutoConvertChannelStart(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_setAutoConvertChannelStart")]
		public extern static ErrorCode setAutoConvertChannelStart(IntPtr obj, System.Int32 value);
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_getAutoConvertChannelCount")]
		public extern static System.Int32 getAutoConvertChannelCount(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantAiCtrl_setAutoConvertChannelCount")]
		public extern static ErrorCode setAutoConvertChannelCount(IntPtr obj, System.Int32 value);
	}

}
