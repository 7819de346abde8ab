/*
 * Binds the native biodaq getters and setters for one digital I/O port: its index, direction,
 * input inversion and open state, output preset value and output circuit type. Getters return the
 * value directly; each setter returns the native ErrorCode, which these bindings do not inspect,
 * so the caller must check it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TDioPort
	[SuppressUnmanagedCodeSecurity]
	internal static class TDioPort {
		[DllImport("biodaq", EntryPoint = "TDioPort_getPort")]
		public extern static System.Int32 getPort(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioPort_getDirection")]
		public extern static System.Int32 getDirection(IntPtr obj);
		/// <summary>
		/// Direction and circuit type cross as plain Int32 rather than an enum, so any integer
		/// reaches the native side unchecked.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioPort_setDirection")]
		public extern static ErrorCode setDirection(IntPtr obj, System.Int32 value);
		/// <summary>
		/// Inversion, open state and preset value travel as a single System.Byte in both
		/// directions, not bool, so no bool conversion takes place.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioPort_getDiInversePort")]
		public extern static System.Byte getDiInversePort(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioPort_setDiInversePort")]
		public extern static ErrorCode setDiInversePort(IntPtr obj, System.Byte value);
		[DllImport("biodaq", EntryPoint = "TDioPort_getDiOpenState")]
		public extern static System.Byte getDiOpenState(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioPort_setDiOpenState")]
		public extern static ErrorCode setDiOpenState(IntPtr obj, System.Byte value);
		[DllImport("biodaq", EntryPoint = "TDioPort_getDoPresetValue")]
		public extern static System.Byte getDoPresetValue(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioPort_setDoPresetValue")]
		public extern static ErrorCode setDoPresetValue(IntPtr obj, System.Byte value);
		[DllImport("biodaq", EntryPoint = "TDioPort_getDoCircuitType")]
		public extern static System.Int32 getDoCircuitType(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioPort_setDoCircuitType")]
		public extern static ErrorCode setDoCircuitType(IntPtr obj, System.Int32 value);

	}

}
