/*
 * Reads firmware information from a device and drives firmware updates through native calls.
 * FirmwareCtrls creates a native control for the firmware scenario and lazily wraps each entry of
 * its native firmware array in a FirmwareCtrl, which turns native UTF-16 string pointers into
 * strings and forwards loading and overwriting. Failures of LoadFwFile and Overwrite come back as
 * ErrorCode values rather than exceptions.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Automation.LordaVia {
	public class FirmwareCtrl {
		private IntPtr m_nativeObj;

		//constructor
		internal FirmwareCtrl (IntPtr nativeObject) {
			m_nativeObj = nativeObject;
		}

		public String Description {
			get {
				// Marshal.PtrToStringUni copies the native UTF-16 text up to its terminator; a
				// null pointer gives a null string.
				return Marshal.PtrToStringUni(TFirmwareCtrl.getDescription(m_nativeObj));
			}
		}
		public String Notice {
			get {
				return Marshal.PtrToStringUni(TFirmwareCtrl.getNotice(m_nativeObj));
			}
		}
		public String ActivationTitle {
			get {
				return Marshal.PtrToStringUni(TFirmwareCtrl.getActivationTitle(m_nativeObj));
			}
		}
		public String VersionOnDevice {
			get {
				return Marshal.PtrToStringUni(TFirmwareCtrl.getVersionOnDevice(m_nativeObj));
			}
		}
		public String VersionOnFile {
			get {
				return Marshal.PtrToStringUni(TFirmwareCtrl.getVersionOnFile(m_nativeObj));
			}
		}
		public Int32 OverwriteProgressing {
			get {
				return TFirmwareCtrl.getOverwriteProgressing(m_nativeObj);
			}
		}

		/// <summary>
		/// Both operations return the native ErrorCode unchanged, so callers must check it
		/// themselves.
		/// </summary>
		public ErrorCode LoadFwFile (String filePath) {
			return TFirmwareCtrl.LoadFwFile(m_nativeObj, filePath);
		}
		public ErrorCode Overwrite (FwAction action, String activationCode) {
			return TFirmwareCtrl.Overwrite(m_nativeObj, (Int32)action, activationCode);
		}
	}

	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class FirmwareCtrls : DaqCtrlBase {
		private FirmwareCtrl[] m_firmwares;

		public FirmwareCtrls () : base() {
			NativeCtrl = TDaqCtrlBase.Create(Scenario.SceFirmware);
		}

		public FirmwareCtrl[] Firmwares {
			get {
				// Built on first access and reused; DeinitializeControl clears it so the next
				// access rebuilds the wrappers from the native control.
				if (m_firmwares == null) {
					IntPtr nativeFirmwares = TFirmwareCtrls.getFirmwares(NativeCtrl);
					m_firmwares = new FirmwareCtrl[TArray.getLength(nativeFirmwares)];
					for (int i = 0; i < m_firmwares.Length; i++) {
						m_firmwares[i] = new FirmwareCtrl(TArray.getItem(nativeFirmwares, i));
					}
				}
				return m_firmwares;
			}
		}
		internal override object xFeature {
			get {
				return null;
			}
		}
		//protected method
		protected override bool InitializeControl () {
			if (!base.InitializeControl()) {
				return false;
			}
			return true;
		}

		protected override void DeinitializeControl () {
			m_firmwares = null;
			base.DeinitializeControl();
		}
	}
}
