/*
 * Forms the analog-output base that caches the device features and a shared AoChannelDataSet
 * holding per-channel range and external-reference settings. InitializeControl refuses a device
 * with no channels and builds the dataset from the native channel array; Channels then lazily
 * wraps each native item with that dataset. Serialization stores the range types and both
 * external-reference arrays. On load they are written back through SaveTo.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
    /// <summary>The base class of analog output controls, such as AoViewerCtrl and InstantAoCtrl.</summary>
    [ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class AoCtrlBase : DaqCtrlBase
    {
		/// <summary>
		/// Created on first access to Features and reused afterward.
		/// </summary>
		private AoFeatures m_features;
        private AoChannel[] m_channels; 
		private AoChannelDataSet m_chanDataset;

		protected AoCtrlBase() { }

		protected AoCtrlBase(System.ComponentModel.IContainer container) : base(container) { }

		/// <summary>Gets the hardware features supported by the instantiated object.</summary>
		[Browsable(false)]
		public AoFeatures Features
		{
			get
			{
                if (m_features == null)
                    m_features = new AoFeatures(TAoCtrlBase.getFeatures(NativeCtrl));
				return m_features;
			}
		}

		/// <summary>Gets the channel count.</summary>
		[Description("The count of channels.")]
		public int ChannelCount
		{
			get { return Features.ChannelCountMax; }
		}

        /// <summary>Obsoleted, use channel's property instead it.</summary>
		[Obsolete("The property is obsolete. Use AoChannel's property 'ExtRefUnipolar' instead.")]
		[Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double ExtRefValueForUnipolar
		{
			get { return TAoCtrlBase.getExtRefValueForUnipolar(NativeCtrl); }
			set
			{
                // Clamps to the external reference range, e.g. with Min 0 and Max 10 a value of 12
                // becomes 10 and -1 becomes 0.
                MathInterval vrgRg = Features.ExternalRefRange;
				value = (value >= vrgRg.Min) ? value : vrgRg.Min;
				value = (value <= vrgRg.Max) ? value : vrgRg.Max;
                // In design mode the clamped value is not sent to the device and is discarded.
                if(!DesignMode) TAoCtrlBase.setExtRefValueForUnipolar(NativeCtrl, value);
			}
		}

        /// <summary>Obsoleted, use channel's property instead it.</summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("The property is obsolete. Use AoChannel's property 'ExtRefBipolar' instead.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double ExtRefValueForBipolar
		{
			get { return TAoCtrlBase.getExtRefValueForBipolar(NativeCtrl); }
			set
			{
                MathInterval vrgRg = Features.ExternalRefRange;
				value = (value >= vrgRg.Min) ? value : vrgRg.Min;
				value = (value <= vrgRg.Max) ? value : vrgRg.Max;
                if (!DesignMode) TAoCtrlBase.setExtRefValueForBipolar(NativeCtrl, value);
			}
		}

		/// <summary>Gets the analog output channels.</summary>
		[Description("Analog output channel settings.")]
		public AoChannel [] Channels
		{
			get
			{
                if (!Initialized)
                    return null;
                if (m_channels == null)
                {
                    // Uses the m_features field directly; InitializeControl fills it through the
                    // Features getter.
                    m_channels = new AoChannel[m_features.ChannelCountMax];
                    IntPtr chans = TAoCtrlBase.getChannels(NativeCtrl);
                    for (int i = 0; i < m_features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new AoChannel(this, m_chanDataset, TArray.getItem(chans, i));
                    }
                }
				return m_channels;
			}
		}

        #region For Design-Time support
		/// <summary>
		/// Gives design-time code the features object without exposing the typed property.
		/// </summary>
		internal override Object xFeature { get { return Features; } }
        #endregion

		protected override bool InitializeControl()
		{
			if (!base.InitializeControl())
				return false;

			// A device with no analog output channels fails initialization, leaving the dataset
			// unset.
			if (this.Features.ChannelCountMax == 0)
				return false;

			IntPtr chans = TAoCtrlBase.getChannels(NativeCtrl);
			m_chanDataset = new AoChannelDataSet(chans);
			return true;
		}

		protected override void DeinitializeControl()
		{
            // Clearing both caches makes Channels rebuild its wrappers after the next
            // initialization.
            m_channels = null;
            m_chanDataset = null;
			base.DeinitializeControl();
		}

		internal override void SerializeControl(SerializationInfo info, StreamingContext context)
		{
			base.SerializeControl(info, context);

			if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;
			info.AddValue("chanVrgType", m_chanDataset.VrgType);
			info.AddValue("chanExtRefBi", m_chanDataset.ExtRefBipolar);
			info.AddValue("chanExtRefUni", m_chanDataset.ExtRefUnipolar);
		}

		internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
		{
			base.DeserializeControl(info, context);

			if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;

            IntPtr chans = TAoCtrlBase.getChannels(NativeCtrl);
			// The range types are required: a missing key here throws out of the method before
			// anything is saved.
			m_chanDataset.VrgType = (int[])info.GetValue("chanVrgType", typeof(int[]));
			// The external-reference arrays are optional; if either key is missing, the values
			// already held in the dataset are kept.
			try
			{
				m_chanDataset.ExtRefBipolar = (double[])info.GetValue("chanExtRefBi", typeof(double[]));
				m_chanDataset.ExtRefUnipolar = (double[])info.GetValue("chanExtRefUni", typeof(double[]));
			}
			catch(SerializationException){}
	        // Pushes the restored settings to the native channels obtained above.
	        m_chanDataset.SaveTo(chans);
		}
    }
}
