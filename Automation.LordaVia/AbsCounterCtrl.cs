/*
 * Controls an absolute-counter device through a native handle created for the absolute-counter
 * scenario. Channel settings live in one shared AbsChannelDataSet that InitializeControl builds
 * from the native channel array. Each AbsChannel wraps one native item and that same dataset.
 * DeinitializeControl disables the counter and drops both caches, so the next initialization
 * rebuilds them. Serialization saves and restores the dataset's per-channel arrays, then writes
 * them back to the native channels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
	/// <summary>AbsCounterCtrl - the absolute counter control.</summary>
    [DefaultProperty("SelectedDevice")]
	[ToolboxBitmap(typeof(AbsCounterCtrl), "Icon.EventCounterCtrl.bmp")]
    [ToolboxItem(true)]
	[DesignTimeVisible(true)]
	public class AbsCounterCtrl : CntrCtrlBase
	{
		private AbsChannel[] m_channels;
		private AbsChannelDataSet m_chanDataset;

		/// <summary>Initializes a new instance of the AbsCounterCtrl.</summary>
		public AbsCounterCtrl()
		{
			// The scenario chosen here decides which native control type the base class works
			// against; both constructors must pass the same one.
			NativeCtrl = TDaqCtrlBase.Create(Scenario.SceAbsCounter);
		}

		/// <summary>Initializes a new instance of the AbsCounterCtrl with a specified container.</summary>
		/// <param name="container">A third-party provided container.</param>
		public AbsCounterCtrl(IContainer container) : base(container)
		{
			NativeCtrl = TDaqCtrlBase.Create(Scenario.SceAbsCounter);
		}

		/// <summary>Gets the absolute counter settings of all channels.</summary>
		[Description("Absolute counter channel settings.")]
		public AbsChannel[] Channels
		{
			get
			{
				// Returns null rather than an empty array while no device is open, because the
				// channel count comes from the device features.
				if (!Initialized)
					return null;
				// Built once per initialization and reused; DeinitializeControl sets it back to
				// null so a new device gets fresh wrappers.
				if (m_channels == null)
				{
					m_channels = new AbsChannel[Features.ChannelCountMax];
					IntPtr chans = TAbsCounterCtrl.getChannels(NativeCtrl);
					for (int i = 0; i < Features.ChannelCountMax; ++i)
					{
						m_channels[i] = new AbsChannel(this, m_chanDataset, TArray.getItem(chans, i));
					}
				}
				return m_channels;
			}
		}

		/// <summary>Reads the counter value of one channel.</summary>
		public ErrorCode Read(out Int32 data)
		{
			// A one-element buffer lets the single-value overload reuse the multi-channel native
			// call with count 1.
			Int32[] buffer = new Int32[1];
			ErrorCode errorCode = Read(1, buffer);
			data = buffer[0];
			return errorCode;
		}

		/// <summary>Reads the counter values of the given count of channels.</summary>
		public ErrorCode Read(Int32 count, Int32[] buffer)
		{
			return TAbsCounterCtrl.Read(NativeCtrl, count, buffer);
		}

		/// <summary>Reads the counter status of one channel.</summary>
		public ErrorCode StatusRead(out Int32 data)
		{
			Int32[] buffer = new Int32[1];
			ErrorCode errorCode = StatusRead(1, buffer);
			data = buffer[0];
			return errorCode;
		}

		/// <summary>Reads the counter status of the given count of channels.</summary>
		public ErrorCode StatusRead(Int32 count, Int32[] buffer)
		{
			return TAbsCounterCtrl.StatusRead(NativeCtrl, count, buffer);
		}

		/// <summary>
		/// The base class uses this to decide which start channels are valid: only channels whose
		/// capability list contains AbsoluteCount are offered or accepted.
		/// </summary>
		protected override CounterCapability WantedCapability()
		{
			return CounterCapability.AbsoluteCount;
		}

		protected override bool InitializeControl()
        {
            // The base returns false when the device reports zero channels, so no dataset is built
            // in that case.
            if (!base.InitializeControl())
                return false;
            IntPtr chans = TAbsCounterCtrl.getChannels(NativeCtrl);
            m_chanDataset = new AbsChannelDataSet(chans);
            return true;
        }

		protected override void DeinitializeControl()
		{
            // The native counter is switched off before the cached wrappers are released.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
			m_channels = null;
            m_chanDataset = null;
			base.DeinitializeControl();
		}

		internal override void SerializeControl(SerializationInfo info, StreamingContext context)
		{
			base.SerializeControl(info, context);

			// Nothing is written without a device or when the device is opened read-only, and
			// DeserializeControl skips on the same test so the two stay symmetric.
			if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;

			info.AddValue("noiseFiltered", m_chanDataset.NoiseFiltered);
			info.AddValue("codingType", m_chanDataset.CodingType);
			info.AddValue("baudrate", m_chanDataset.Baudrate);
			info.AddValue("errorRetType", m_chanDataset.ErrorRetType);
			info.AddValue("errorRetValue", m_chanDataset.ErrorRetValue);
			info.AddValue("latchSigEdge", m_chanDataset.LatchSigEdge);
			info.AddValue("outSignal", m_chanDataset.OutSignal);
			info.AddValue("compareValue0", m_chanDataset.CompareValue0);
			info.AddValue("compare0Enabled", m_chanDataset.Compare0Enabled);
			info.AddValue("compareValue1", m_chanDataset.CompareValue1);
			info.AddValue("compare1Enabled", m_chanDataset.Compare1Enabled);			
		}

		internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
		{
			base.DeserializeControl(info, context);

			if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;

            // A missing key throws at that assignment, so the arrays read before it are kept and
            // the later ones keep their current values.
            try
            {
			    m_chanDataset.NoiseFiltered = (bool[])info.GetValue("noiseFiltered", typeof(bool[]));
			    m_chanDataset.CodingType = (int[])info.GetValue("codingType", typeof(int[]));
			    m_chanDataset.Baudrate = (int[])info.GetValue("baudrate", typeof(int[]));
			    m_chanDataset.ErrorRetType = (int[])info.GetValue("errorRetType", typeof(int[]));
			    m_chanDataset.ErrorRetValue = (int[])info.GetValue("errorRetValue", typeof(int[]));
			    m_chanDataset.LatchSigEdge = (int[])info.GetValue("latchSigEdge", typeof(int[]));
			    m_chanDataset.OutSignal = (int[])info.GetValue("outSignal", typeof(int[]));
			    m_chanDataset.CompareValue0 = (int[])info.GetValue("compareValue0", typeof(int[]));
			    m_chanDataset.Compare0Enabled = (bool[])info.GetValue("compare0Enabled", typeof(bool[]));
			    m_chanDataset.CompareValue1 = (int[])info.GetValue("compareValue1", typeof(int[]));
			    m_chanDataset.Compare1Enabled = (bool[])info.GetValue("compare1Enabled", typeof(bool[]));
            }
            catch (SerializationException) {}
            IntPtr chans = TAbsCounterCtrl.getChannels(NativeCtrl);
            // Runs even when the try block stopped early, pushing whatever the dataset now holds
            // to the native channels.
            m_chanDataset.SaveTo(chans);

            // When the counter reports enabled, the setter is called again so setEnabled is
            // re-issued after the restored channel settings have been saved.
            if (this.Enabled)
                this.Enabled = true;
		}
	}
}
