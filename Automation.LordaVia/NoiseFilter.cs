/*
 * Caches the enabled flag of each noise-filter channel and exposes one channel through its native
 * handle. NosFltChannelDataSet loads the flags from the native channel array, where any nonzero
 * value counts as enabled, and can write them back. NoiseFilterChannel reads Enabled from that
 * cache only and, after an edit-permission check, writes a change to both cache and native
 * channel.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia {
	internal class NosFltChannelDataSet {
		public Boolean[] Enabled;

		public NosFltChannelDataSet (IntPtr nativeNosFltChans) {
			Int32 count = TArray.getLength(nativeNosFltChans);
			// With no channels the array stays null and nothing is loaded.
			if (count == 0) {
				return;
			}
			Enabled = new Boolean[count];
			LoadFrom(nativeNosFltChans);
		}
		public void LoadFrom (IntPtr nativeNosFltChans) {
			for (Int32 i = 0; i < TArray.getLength(nativeNosFltChans); i++) {
				IntPtr channel = TArray.getItem(nativeNosFltChans, i);
				Enabled[i] = TNosFltChannel.getEnabled(channel) != 0;
			}
		}
		public void SaveTo (IntPtr nativeNosFltChans) {
			for (Int32 i = 0; i < TArray.getLength(nativeNosFltChans); i++) {
				IntPtr channel = TArray.getItem(nativeNosFltChans, i);
				TNosFltChannel.setEnabled(channel, Enabled[i]);
			}
		}
	}

	public class NoiseFilterChannel {

		private DaqCtrlBase               m_owner;
		private NosFltChannelDataSet m_dataset;
		private IntPtr             m_nativeObj;

		internal NoiseFilterChannel (DaqCtrlBase owner, NosFltChannelDataSet dataset, IntPtr nativeNosFltChannel) {
			m_owner = owner;
			m_dataset = dataset;
			m_nativeObj = nativeNosFltChannel;
		}
        public override String ToString () {
			return "";
		}

		[Browsable(false)]
		public Int32 Channel {
			get{ return TNosFltChannel.getChannel(m_nativeObj); }
		}
		[Description("The count of data section.")]
		public Boolean Enabled {
			get {
				// Read from the cache only, indexed by the native channel number, with no native
				// read even at run time.
				return m_dataset.Enabled[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
					DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				}
				m_dataset.Enabled[Channel] = value;
				TNosFltChannel.setEnabled(m_nativeObj, value);
			}
		}
	}
	/// <summary>
	/// Adds only the ExpandableObjectConverter for expandable display in a property grid.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class NosFltChannel : NoiseFilterChannel {
		internal NosFltChannel (DaqCtrlBase owner, NosFltChannelDataSet dataset, IntPtr nativeNosFltChannel)
            : base(owner, dataset, nativeNosFltChannel) {
		}
	}
}
