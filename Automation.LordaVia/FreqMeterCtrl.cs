/*
 * Drives a native frequency-meter counter. Both constructors create the native control for the
 * SceFreqMeter scenario. InitializeControl builds a channel dataset over the native channel array,
 * and the Channels property lazily wraps each native channel in an FmChannel that shares that
 * dataset. Read forwards measurements from the native Read. Serialization stores whole per-channel
 * setting arrays, and deserialization loads them into the dataset and pushes it to the native
 * channels with SaveTo; DeinitializeControl disables the counter and drops both caches so the next
 * initialization rebuilds them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Automation.LordaVia;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
	/// <summary>
	/// Summary description for FreqMeterCtrl.
	/// </summary>
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [Designer("Automation.LordaVia.Design.FreqMeterDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [ToolboxBitmap(typeof(FreqMeterCtrl), "Icon.FreqMeterCtrl.bmp")]
    public class FreqMeterCtrl : CntrCtrlBase
	{
        #region private attribute
        /// <summary>
        /// Built lazily by Channels and reset to null in DeinitializeControl; while it is non-null,
        /// every call to Channels returns these same objects.
        /// </summary>
        private FmChannel[] m_channels = null;
        /// <summary>
        /// Created in InitializeControl from the native channel array and passed to every
        /// FmChannel, so the wrappers and serialization work on one shared set of settings arrays.
        /// </summary>
        private FmChannelDataSet m_chanDataset = null;
        #endregion

        #region Constructors
        public FreqMeterCtrl()
			: base()
		{
            NativeCtrl = (TDaqCtrlBase.Create(Scenario.SceFreqMeter));
        }
		
		public FreqMeterCtrl(IContainer container) : base(container)
		{
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceFreqMeter);			
		}
		#endregion

        #region Properties
        [Obsolete("The property is obsolete, use method 'Read' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Value
        {
            get
            {
                // The ErrorCode from Read is discarded, so a failed read still yields whatever
                // buffer[0] holds.
                Read(out double value);
                return value;
            }
        }

        /// <summary>
        /// Gets or sets the frequency measurement method. 
        /// </summary>
        [Obsolete("The property is obsolete, use FmChannel's property 'FmMethod' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FreqMeasureMethod Method
        {
            get 
            {
                // With no start channel, the getter reports AutoAdaptive instead of indexing
                // Channels.
                if (ChannelStart < 0)
                {
                    return FreqMeasureMethod.AutoAdaptive;
                }
                return Channels[ChannelStart].FmMethod;
            }
            set
            {
                // Setting needs initialization, because Channels is null before it, and a start
                // channel of at least 0 to index.
                if (!Initialized || ChannelStart < 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncNotInited);
                }
                Channels[ChannelStart].FmMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the collection period of the current channel.
        /// </summary>
        [Obsolete("The property is obsolete, use FmChannel's property 'CollectionPeriod' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double CollectionPeriod
        {
            get 
            {
                if (ChannelStart < 0)
                {
                    return 0.0;
                }
                return Channels[ChannelStart].CollectionPeriod;
            }
            set
            {
                if (!Initialized || ChannelStart < 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncNotInited);
                }
                Channels[ChannelStart].CollectionPeriod = value;
            }
        }

        [Description("Frequency measurement channel settings.")]
        public FmChannel[] Channels
        {
            get 
            {
                // Before initialization there are no wrappers, so callers get null rather than an
                // empty array.
                if (!Initialized)
                    return null;
                // The array is filled once per initialization. For example, with ChannelCountMax
                // of 4 it holds four FmChannel objects for native items 0 to 3, all bound to the
                // current m_chanDataset.
                if (m_channels == null)
                {
                    m_channels = new FmChannel[Features.ChannelCountMax];
                    IntPtr pChannels = TFreqMeterCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new FmChannel(this, m_chanDataset,
                            TArray.getItem(pChannels, i));
                    }
                }
                return m_channels; 
            }
        }
        #endregion

        #region Methods
        public ErrorCode Read(out double data)
        {
            // Reads one sample through the array overload. data is copied from buffer[0] whatever
            // code is returned, so check the code before trusting the value.
            double[] buffer = new double[1];
            ErrorCode errorCode = Read(1, buffer);
            data = buffer[0];
            return errorCode;
        }

        public ErrorCode Read(int count, double[] buffer)
        {
            // count and buffer go to the native Read unchanged, with no length check on this side.
            return TFreqMeterCtrl.Read(NativeCtrl, count, buffer);
        }

		#endregion

		#region Protected Methods
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantFreqMeter;
        }

        protected override bool InitializeControl()
        {
            // The channel dataset is set up only after the base initialization succeeds; on
            // failure the method returns false and leaves m_chanDataset untouched.
            if (!base.InitializeControl())
                return false;

            IntPtr pChans = TFreqMeterCtrl.getChannels(NativeCtrl);
            m_chanDataset = new FmChannelDataSet(pChans);
            return true;
        }

        protected override void DeinitializeControl()
        {
            // The native counter is disabled before the cached wrappers and dataset are released
            // and the base teardown runs.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
            m_channels = null;
            m_chanDataset = null;
            base.DeinitializeControl();
        }


        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Read-only and uninitialized controls save no channel data, matching the skip in
            // DeserializeControl.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // Each key stores a whole array indexed by channel, and DeserializeControl reads back
            // the same four names.
            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("chansFmMethod", m_chanDataset.FmMethod);
            info.AddValue("chansCollectionPeriod", m_chanDataset.CollectionPeriod);
            info.AddValue("timeup", m_chanDataset.Timeup);
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            try
            {
                // SerializeControl does not write these single-channel keys. When one is missing,
                // the getter throws SerializationException, which is swallowed so the array load
                // below still runs.
                m_chanDataset.FmMethod[ChannelStart] = info.GetInt32("fmMethod");
                m_chanDataset.CollectionPeriod[ChannelStart] = info.GetDouble("fmCollectionPeriod");
            }
            catch (SerializationException)
            { }

            try
            {
                // A missing key stops this block at that point: arrays assigned before it keep
                // their loaded values and the rest keep the dataset's current ones. Loaded arrays
                // replace anything set from the single-channel keys above.
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.FmMethod = (int[])info.GetValue("chansFmMethod", typeof(int[]));
                m_chanDataset.CollectionPeriod = (double[])info.GetValue("chansCollectionPeriod", typeof(double[]));
                m_chanDataset.Timeup = (double[])info.GetValue("timeup", typeof(double[]));
            }
            catch (SerializationException)
            { }

            IntPtr pChans = TFreqMeterCtrl.getChannels(NativeCtrl);
            // The merged settings reach the native channels first. Enabled is then written back
            // through its setter when it is true, so that setter runs again with the new settings
            // in place.
            m_chanDataset.SaveTo(pChans);
            if (Enabled)
                Enabled = true;
        }
		#endregion Protected Methods
	}
}
