/*
 * Binds the native instant digital-input calls: whole-port reads into a byte array, single-bit
 * reads through an out byte, snap start and stop, noise-filter block time, and getters for the
 * noise-filter, interrupt-channel and per-port interrupt collections. Each call forwards the
 * object pointer unchanged and returns either an ErrorCode or a raw value.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TInstantDiCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TInstantDiCtrl {
		/// <summary>
		/// The byte array is passed without its length; it must hold every byte the native side
		/// writes for portCount ports starting at portStart.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_ReadAny")]
		public extern static ErrorCode ReadAny(IntPtr obj,System.Int32 portStart,System.Int32 portCount, byte[] buffer);
		/// <summary>
		/// The bit value comes back through an out Byte, which leaves the return value free for the
		/// ErrorCode.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_ReadBit")]
		public extern static ErrorCode ReadBit(IntPtr obj, System.Int32 port,System.Int32 bit,out System.Byte data);
		/// <summary>
		/// SnapStart and SnapStop are separate exports and no state is kept here, so pairing them
		/// is left to the caller.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_SnapStart")]
		public extern static ErrorCode SnapStart(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_SnapStop")]
		public extern static ErrorCode SnapStop(IntPtr obj);
		/// <summary>
		/// Block time crosses as a double in both directions; only the setter reports an ErrorCode.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_getNoiseFilterBlockTime")]
		public extern static double getNoiseFilterBlockTime(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_setNoiseFilterBlockTime")]
		public extern static ErrorCode setNoiseFilterBlockTime(IntPtr obj, double value);
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_getNoiseFilter")]
		public extern static IntPtr getNoiseFilter(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_getDiintChannels")]
		public extern static IntPtr getDiintChannels(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_getDiCosintPorts")]
		public extern static IntPtr getDiCosintPorts(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TInstantDiCtrl_getDiPmintPorts")]
		public extern static IntPtr getDiPmintPorts(IntPtr obj);
	}
}
