/*
 * Holds the settings of the interrupt channels on a digital I/O device and shows each channel as
 * an expandable property. DiintChannelDataSet copies a native array of interrupt channels into
 * three parallel managed arrays and can copy them back. Each DiintChannel wraps one index of those
 * arrays plus its native channel handle. Its getters refresh the cached slot from the native
 * channel unless the owner is designing, then return the cached value. Its setters check
 * CanEditProperty, then write both the cache and the native channel.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia {
	internal class DiintChannelDataSet
	{
		/// <summary>
		/// Parallel arrays indexed by position in the native array; TrigEdge holds ActiveSignal
		/// values narrowed to byte, Gated holds 0/1 bytes.
		/// </summary>
		public byte[] TrigEdge;
		public byte[] Gated;
		public bool[] Enabled;

		public DiintChannelDataSet(IntPtr nativeDiintChannels)
		{
			int capacity = TArray.getLength(nativeDiintChannels);
			// With zero channels the three arrays stay null.
			if (capacity == 0) return;
			TrigEdge = new byte[capacity];
			Gated = new byte[capacity];
			Enabled = new bool[capacity];

			for (int i = 0; i < capacity; i++)
			{
				IntPtr nativeDiintChan = TArray.getItem(nativeDiintChannels, i);
				TrigEdge[i] = (byte)TDiintChannel.getTrigEdge(nativeDiintChan);
				Gated[i] = TDiintChannel.getGated(nativeDiintChan);
                Enabled[i] = (TDiintChannel.getEnabled(nativeDiintChan) != 0);
			}
		}

		/// <summary>
		/// Reuses the arrays allocated by the constructor, so the native length read here must not
		/// exceed theirs or indexing throws IndexOutOfRangeException.
		/// </summary>
		public void LoadFrom(IntPtr nativeDiintChannels)
		{
			int capacity = TArray.getLength(nativeDiintChannels);
			for (int i = 0; i < capacity; i++)
			{
				IntPtr nativeDiintChan = TArray.getItem(nativeDiintChannels, i);
				TrigEdge[i] = (byte)TDiintChannel.getTrigEdge(nativeDiintChan);
				Gated[i] = TDiintChannel.getGated(nativeDiintChan);
                Enabled[i] = (TDiintChannel.getEnabled(nativeDiintChan) != 0);
			}
		}

		/// <summary>
		/// Writes every cached value back in index order, casting each TrigEdge byte back to
		/// ActiveSignal.
		/// </summary>
		public void SaveTo(IntPtr nativeDiintChannels)
		{
			int capacity = TArray.getLength(nativeDiintChannels);
			for (int i = 0; i < capacity; i++)
			{
				IntPtr nativeDiintChan = TArray.getItem(nativeDiintChannels, i);
				TDiintChannel.setTrigEdge(nativeDiintChan,
							(ActiveSignal)TrigEdge[i]);
				TDiintChannel.setGated(nativeDiintChan, Gated[i]);
                TDiintChannel.setEnabled(nativeDiintChan, Enabled[i]);
			}
		}
	};

	/// <summary>
	/// Represents each channel related to one interrupt pin
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class DiintChannel : IListableProperty
	{
		private DioCtrlBase m_owner;
		private DiintChannelDataSet m_dataset;
		/// <summary>
		/// Native channel handle, read and written directly by every property.
		/// </summary>
		private IntPtr m_nativeObj;
		/// <summary>
		/// This channel's slot in the data set it shares with its sibling channels.
		/// </summary>
		private int m_dataIdx;

		internal DiintChannel(DioCtrlBase owner, DiintChannelDataSet dataset, int dataIdx, IntPtr nativeDiintChan)
		{
			m_owner = owner;
			m_dataset = dataset;
			m_nativeObj = nativeDiintChan;
			m_dataIdx = dataIdx;
		}

		public override string ToString()
		{
			// An empty string leaves the collapsed row of the expandable property grid entry
			// blank.
			return "";
		}

		/// <summary>
		/// The channel number of an interrupt pin.
		/// </summary>
		public int Channel
		{
			// Unlike the other properties, Channel is read from the native channel on every call
			// and never cached.
			get { return TDiintChannel.getChannel(m_nativeObj); }
		}

		/// <summary>
		/// The trigger edge of the interrupt.
		/// </summary>
		[System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Description("The trigger edge of the interrupt.")]
		public ActiveSignal TrigEdge
		{
			get
			{
				// In design mode the cached value is returned without a native read, so values set
				// in the designer stay visible.
				if (!m_owner.Designing)
				{
					m_dataset.TrigEdge[m_dataIdx] = (byte)TDiintChannel.getTrigEdge(m_nativeObj);
				}
				return (ActiveSignal)m_dataset.TrigEdge[m_dataIdx];
			}
			set
			{
				// A failed edit check throws through DaqException.xthrow with ErrorFuncBusy before
				// anything is written.
				if (!m_owner.CanEditProperty)
				{
					DaqException.xthrow(ErrorCode.ErrorFuncBusy,
								"Property value cannot be edited at present!");
				}
                // ActiveSignal.ActiveNone is always accepted; any other edge must appear in the device's
                // supported trigger edges.
                if (value != ActiveSignal.ActiveNone)
                {
                    ActiveSignal[] supportedValues = m_owner.Features.DiintTriggerEdges;
                    // A rejected edge throws here, leaving both the cache and the native channel
                    // unchanged.
                    DaqException.xthrow(Utils.CheckValue(supportedValues, value));
                }
				// The cache is written before the native call, so both hold the new edge once that
				// call returns.
				m_dataset.TrigEdge[m_dataIdx] = (byte)value;
				TDiintChannel.setTrigEdge(m_nativeObj, value);
			}
		}

		/// <summary>
		/// Enables the gate of the channel's interrupt.
		/// </summary>
		[System.ComponentModel.Description("Enables the gate of the channel's interrupt.")]
		public bool Gated
		{
			get
			{
				if (!m_owner.Designing)
				{
					m_dataset.Gated[m_dataIdx] = TDiintChannel.getGated(m_nativeObj);
				}
				// Any nonzero byte reads as true; the setter only ever stores 1 or 0.
				return m_dataset.Gated[m_dataIdx] != 0;
			}
			set
			{
				if (!m_owner.CanEditProperty)
				{
					DaqException.xthrow(ErrorCode.ErrorFuncBusy,
								"Property value cannot be edited at present!");
				}
				m_dataset.Gated[m_dataIdx] = (byte)(value ? 1 : 0);
				TDiintChannel.setGated(m_nativeObj, value);
			}
		}

        /// <summary>
        /// Enables the interrupt of the channel.
        /// </summary>
        [System.ComponentModel.Description("Enables the interrupt of the channel.")]
        public bool Enabled
        {
            get
            {
                if (!m_owner.Designing)
                {
                    // The native getter returns an integer, and any nonzero value maps to true.
                    m_dataset.Enabled[m_dataIdx] = (TDiintChannel.getEnabled(m_nativeObj) != 0);
                }
                return m_dataset.Enabled[m_dataIdx];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy,
                                "Property value cannot be edited at present!");
                }
                m_dataset.Enabled[m_dataIdx] = value;
                TDiintChannel.setEnabled(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Enables the gate of the channel's interrupt.
        /// </summary>
        [Obsolete("The property is obsolete. Using 'Gated' instead.")]
        [Browsable(false)]
        [System.ComponentModel.Description("Enables the gate of the channel's interrupt.")]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public bool GateEnabled
        {
            // GateEnabled forwards to Gated, so it gets the same edit check and cache update.
            get { return Gated; }
            set { Gated = value; }
        }

		#region IListableProperty Members

        /// <summary>
        /// Gets a set of values that are applicable in the given contextual env.
        /// If it's null, the IListableProperty will query more deeply.
        /// </summary>
        /// <param name="context">Contextual env.</param>
        /// <returns>Object[]</returns>
		public virtual object[] GetSupportedValues(
			System.ComponentModel.ITypeDescriptorContext context)
		{
			object supportedValues = null;

			// The descriptor name picks which list to offer; TrigEdge is the only property with
			// one.
			string propertyName = context.PropertyDescriptor.Name;
			switch (propertyName)
			{
				case "TrigEdge": supportedValues = m_owner.Features.DiintTriggerEdges;   break;
				default:         break;
			}
			// Any other property name, or a device that reports no trigger edges, yields null.
			if (supportedValues == null)
			{
				return null;
			}
			// Wraps the supported edges as ListablePropertyItem entries for the list editor named
			// on TrigEdge.
			return ListablePropertyItem.BuildItems(supportedValues);
		}

		#endregion
	}
}
