/*
 * Binds one native call returning an IntPtr; EntryPoint fixes the export name
 * TFirmwareCtrl_getFirmwares, so the plural class name does not affect binding.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TFirmwareCtrl
	[SuppressUnmanagedCodeSecurity]
	internal static class TFirmwareCtrls {
		[DllImport("biodaq", EntryPoint = "TFirmwareCtrl_getFirmwares")]
		public extern static IntPtr getFirmwares(IntPtr obj);
	}

}
