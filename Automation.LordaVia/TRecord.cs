/*
 * Binds native getters and setters for a record's section length, section count and cycles. Each
 * setter returns the native ErrorCode, and the managed side adds no range check.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TRecord
	[SuppressUnmanagedCodeSecurity]
	internal static class TRecord {
		[DllImport("biodaq", EntryPoint = "TRecord_getSectionLength")]
		public extern static System.Int32 getSectionLength(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TRecord_setSectionLength")]
		public extern static ErrorCode setSectionLength(IntPtr obj, System.Int32 value);
		/// <summary>
		/// Int32 here is the same type as the System.Int32 spelled out elsewhere, reached through
		/// the using System directive.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TRecord_getSectionCount")]
		public extern static Int32 getSectionCount(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TRecord_setSectionCount")]
		public extern static ErrorCode setSectionCount(IntPtr obj, System.Int32 value);
		[DllImport("biodaq", EntryPoint = "TRecord_getCycles")]
		public extern static System.Int32 getCycles(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TRecord_setCycles")]
		public extern static ErrorCode setCycles(IntPtr obj, System.Int32 value);
	}

}
