/*
 * Exposes a native buffered up/down counting control as a designer-visible component, reading and
 * writing its settings through TBfdUdCounterCtrl on the handle created in the constructor.
 * InitializeControl fills managed caches from the native object: channel, trigger and record data
 * sets, sample clock source and rate, and the channel map. At runtime the getters refresh those
 * caches from native, while at design time they return the cached values. SerializeControl and
 * DeserializeControl move the same caches to and from a SerializationInfo, and the restored values
 * are written back to native. Native events arrive through one delegate, OnNativeEvent, which
 * dispatches them to the four managed events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
    [ToolboxItemAttribute(true),
    ToolboxBitmapAttribute(typeof(EventCounterCtrl),"Icon.EventCounterCtrl.bmp"),
    DefaultProperty("SelectedDevice"),
    Designer("Automation.LordaVia.Design.BufferedUdCounterDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0"),
    DesignTimeVisible(true)]
    public class BufferedUdCounterCtrl : CntrCtrlBase
    {
        /// <summary>
        /// One delegate instance is passed to every native add and remove call, so a later remove
        /// names the same callback that was registered.
        /// </summary>
        private BfdCntrEventDelegate m_nativeDelegate;
        /// <summary>
        /// Both constructors create the native handle for the buffered up/down scenario before
        /// anything else touches NativeCtrl. The container overload also hands the container to the
        /// base class.
        /// </summary>
        public BufferedUdCounterCtrl()
        {
            this.NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedUdCounter);
            m_nativeDelegate = OnNativeEvent;
        }
        public BufferedUdCounterCtrl(IContainer container):base (container)
        {
            this.NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedUdCounter);
            m_nativeDelegate = OnNativeEvent;
        }

        //public properties
        [Description("Event counting channel settings.")]
        public UdChannel[] Channels
        {
            get
            {
                // Before initialization there are no data sets to build from, so callers get null
                // rather than an empty array.
                if (!Initialized)
                    return null;
                if (m_channels == null)
                {
                    // Built once and cached: one wrapper per channel up to ChannelCountMax, and
                    // all of them share m_chanDataset. DeinitializeControl clears the cache, so
                    // the next initialization rebuilds it against the new native object.
                    m_channels = new UdChannel[Features.ChannelCountMax];
                    IntPtr nativeChannels = TBfdUdCounterCtrl.getChannels(NativeCtrl);
                    for (int j = 0; j < Features.ChannelCountMax; j++)
                        m_channels[j] = new UdChannel(this, m_chanDataset, TArray.getItem(nativeChannels, j));
                }
                return m_channels;
            }
        }

        /// <summary>
        /// Trigger and Trigger1 hand out the wrappers for indexes 0 and 1 through getTrigger, so
        /// both are null until the control is initialized.
        /// </summary>
        [Description("Trigger settings.")]
        public Trigger Trigger
        {
            get { return getTrigger(0); }
        }

        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get { return getTrigger(1); }
        }

        [Description("buffer settings.")]
        public Record Record
        {
            get
            {
                if (!Initialized)
                    return null;
                // Created lazily around the record data set made in InitializeControl, and cleared
                // again in DeinitializeControl.
                if (m_record == null)
                    m_record = new Record(this, m_recordDataSet, TBfdUdCounterCtrl.getRecord(NativeCtrl));
                return m_record;
            }
        }

        [Description("The source of sampling clock.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public SignalDrop SampleClkSrc
        {
            get
            {
                // Outside the designer the cache is refreshed from native on every read. In the
                // designer, the value last set, initialized or deserialized is returned.
                if (!Designing)
                    m_sampleClkSrc = TBfdUdCounterCtrl.getSampleClkSrc(NativeCtrl);
                return m_sampleClkSrc;
            }
            set
            {
                // xthrow throws for any code other than Success, so this setter stops here while
                // acquisition runs.
                if (IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_sampleClkSrc = value;
                TBfdUdCounterCtrl.setSampleClkSrc(NativeCtrl, value);
            }
        }

        [Description("The sampling clock rate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SampleClkRate
        {
            get
            {
                if (!Designing)
                    m_sampleClkRate = TBfdUdCounterCtrl.getSampleClkRate(NativeCtrl);
                return m_sampleClkRate;
            }
            set
            {
                if (IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // The value is clamped into the device's SampleClockRange rather than rejected.
                // For example, with a range of 1 to 1000, a value of 5000 is stored as 1000 and a
                // value of 0.5 is stored as 1.
                MathInterval range = (MathInterval)ReadFeature("SampleClockRange");
                if (value < range.Min)
                    value = range.Min;
                else if (value > range.Max)
                    value = range.Max;

                m_sampleClkRate = value;
                TBfdUdCounterCtrl.setSampleClkRate(NativeCtrl, value);
            }
        }

        [Description("Enabled channels.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public byte[] ChannelMap
        {
            get
            {
                // m_channelMap is allocated in InitializeControl, so the null check comes first.
                if (!Initialized)
                    return null;
                if (!Designing)
                    TBfdUdCounterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                // A copy is returned, so changes the caller makes to the array do not reach the
                // cache or the device until the array is assigned back.
                return (byte[])m_channelMap.Clone();
            }
            set
            {
                if (IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Only the overlapping part is copied. With an 8-entry map and a 3-entry value,
                // entries 0 to 2 are replaced and entries 3 to 7 keep their previous contents. The
                // whole map is then written to native.
                Array.Copy(value, m_channelMap, Math.Min(value.Length, m_channelMap.Length));
                TBfdUdCounterCtrl.setChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);

                // At runtime the map is read back, so the cache holds whatever native kept after
                // the write. At design time Resync_CH_Start_Count is called with the map instead.
                if (!Designing)
                    TBfdUdCounterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                else
                    Resync_CH_Start_Count(m_channelMap);
            }
        }

        #region IChannelCtrl member

        [Description("The start channel to operate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public override int ChannelStart
        {
            get { return base.ChannelStart; }
            set
            {
                // After the base stores the new start, the channel map is brought in line: at
                // runtime it is reread from native, and at design time ResyncChannelMap rebuilds
                // it from the current start and count.
                base.ChannelStart = value;
                if (!Designing)
                    TBfdUdCounterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                else
                    ResyncChannelMap(base.ChannelStart, base.ChannelCount, m_channelMap);
            }
        }

        [Description("The count of channel to operate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public override int ChannelCount
        {
            get { return base.ChannelCount; }
            set
            {
                base.ChannelCount = value;
                if (!Designing)
                    TBfdPwMeterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                else
                    ResyncChannelMap(base.ChannelStart, base.ChannelCount, m_channelMap);
            }
        }
        #endregion

        [Browsable(false)]
        public int BufferCapacity { get { return TBfdUdCounterCtrl.getBufferCapacity(NativeCtrl); } }

        /// <summary>
        /// Prepare and Release forward straight to native and add no state checks of their own.
        /// Prepare returns the native error code instead of throwing.
        /// </summary>
        public ErrorCode Prepare()
        {
            return TBfdUdCounterCtrl.Prepare(NativeCtrl);
        }

        public void Release()
        {
            TBfdUdCounterCtrl.Release(NativeCtrl);
        }

        /// <summary>
        /// Reads the counts of a channel from the buffer without waiting.
        /// </summary>
        /// <param name="channel">The channel whose data is read.</param>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="dataBuffer">Storage the counts.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred.
        /// </returns>
        unsafe public ErrorCode GetData(int channel, int count, int[] dataBuffer)
        {
            // The array is pinned only for the length of the native call. Only a pointer is
            // passed, so dataBuffer must hold at least count values.
            fixed (int* p = dataBuffer)
            {
                return TBfdUdCounterCtrl.GetData(NativeCtrl, channel, count, p, 0, null, null);
            }
        }

        //events
        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> DataReady
        {
            // Each event stores its handlers in its own private field. The helpers subscribe
            // natively only when the first handler is added and unsubscribe when the last one is
            // removed.
            add { addEventHandler(EventId.EvtCiDataReady, ref m_dataReady, value); }
            remove { removeEventHandler(EventId.EvtCiDataReady, ref m_dataReady, value); }
        }
        event EventHandler<BfdCntrEventArgs> m_dataReady;

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> Overrun
        {
            add { addEventHandler(EventId.EvtCiOverrun, ref m_overrun, value); }
            remove { removeEventHandler(EventId.EvtCiOverrun, ref m_overrun, value); }
        }
        event EventHandler<BfdCntrEventArgs> m_overrun;

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> CacheOverflow
        {
            add { addEventHandler(EventId.EvtCiCacheOverflow, ref m_cacheOverflow, value); }
            remove { removeEventHandler(EventId.EvtCiCacheOverflow, ref m_cacheOverflow, value); }
        }
        event EventHandler<BfdCntrEventArgs> m_cacheOverflow;

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> Stopped
        {
            add { addEventHandler(EventId.EvtCntrStopped, ref m_stopped, value); }
            remove { removeEventHandler(EventId.EvtCntrStopped, ref m_stopped, value); }
        }
        event EventHandler<BfdCntrEventArgs> m_stopped;

        /// <summary>
        /// The counter capability this control asks the base class for.
        /// </summary>
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.BufferedUpDownCount;
        }
        protected override bool InitializeControl()
        {
            // If base initialization fails, none of the caches below are created and the method
            // reports failure.
            if (!base.InitializeControl())
            {
                return false;
            }

            m_chanDataset = new UdChannelDataSet(TBfdUdCounterCtrl.getChannels(NativeCtrl));

            // Data sets are built for all MAX_TRIG_COUNT triggers. The Trigger wrappers in
            // m_triggers start out null and are created on demand by getTrigger.
            m_triggers = new Trigger[LordaViaApi.MAX_TRIG_COUNT];
            m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_TRIG_COUNT];
            for (int i = 0; i < LordaViaApi.MAX_TRIG_COUNT; ++i)
            {
                m_triggersDataSet[i]   = new TriggerDataSet (TBfdUdCounterCtrl.getTrigger (NativeCtrl, i));
            }

            m_recordDataSet = new RecordDataSet(TBfdUdCounterCtrl.getRecord(NativeCtrl));

            m_sampleClkSrc = TBfdUdCounterCtrl.getSampleClkSrc(NativeCtrl);
            m_sampleClkRate = TBfdUdCounterCtrl.getSampleClkRate(NativeCtrl);
            // The map is sized to the device's maximum channel count and filled from native.
            m_channelMap = new byte[Features.ChannelCountMax];
            TBfdUdCounterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
            return true;
        }
        protected override void DeinitializeControl()
        {
            // The native counter is disabled before the base tears down.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
            base.DeinitializeControl();

            // All caches are dropped, so the lazy getters and the Initialized-guarded members
            // start over after the next initialization.
            m_channels = null;
            m_chanDataset = null;
            m_triggers = null;
            m_triggersDataSet = null;
            m_record = null;
            m_recordDataSet = null;
            m_channelMap = null;
        }
        internal override void SerializeControl(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing beyond the base state is written when the device is read-only. DeserializeControl
            // uses the same guard, so the two stay symmetric.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // The cached values are written as they stand, without rereading native. At runtime
            // the getters keep them current, and in the designer they are the edited values.
            info.AddValue("noiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("sampleClkSrc", m_sampleClkSrc);
            info.AddValue("sampleClkRate", m_sampleClkRate);
            info.AddValue("channelMap", m_channelMap);
            info.AddValue("sectLength", m_recordDataSet.SectionLength);
            info.AddValue("sectCount", m_recordDataSet.SectionCount);
            info.AddValue("cycles", m_recordDataSet.Cycles);
            // Only Features.TriggerCount triggers are written, under keys such as "trig0Src" and
            // "trig1Edge", even though data sets exist for MAX_TRIG_COUNT.
            for (int i = 0; i < Features.TriggerCount; ++i)
            {
                info.AddValue("trig" + i + "Src", m_triggersDataSet[i].Source);
                info.AddValue("trig" + i + "Edge", m_triggersDataSet[i].Edge);
                info.AddValue("trig" + i + "Action", m_triggersDataSet[i].Action);
                info.AddValue("trig" + i + "DelayPerChan", m_triggersDataSet[i].DelayCount);
            }
        }
        internal override void DeserializeControl(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // Each group of settings goes through the same steps: fill the managed data set, then
            // SaveTo pushes it into the matching native object.
            m_chanDataset.NoiseFiltered = (bool[])info.GetValue("noiseFiltered", typeof(bool[]));
            m_chanDataset.SaveTo(TBfdUdCounterCtrl.getChannels(NativeCtrl));

            m_sampleClkSrc = (SignalDrop)info.GetInt32("sampleClkSrc");
            m_sampleClkRate = info.GetDouble("sampleClkRate");
            // The stored array replaces the cache outright, and its own length is what goes to
            // setChannelMap.
            m_channelMap = (byte[])info.GetValue("channelMap", typeof(byte[]));
            TBfdUdCounterCtrl.setSampleClkSrc(NativeCtrl, m_sampleClkSrc);
            TBfdUdCounterCtrl.setSampleClkRate(NativeCtrl, m_sampleClkRate);
            TBfdUdCounterCtrl.setChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);

            m_recordDataSet.SectionLength = info.GetInt32("sectLength");
            m_recordDataSet.SectionCount = info.GetInt32("sectCount");
            m_recordDataSet.Cycles = info.GetInt32("cycles");
            m_recordDataSet.SaveTo(TBfdUdCounterCtrl.getRecord(NativeCtrl));

            // A missing trigger key makes GetInt32 throw SerializationException. The loop then
            // stops: triggers already restored keep their saved settings, and the rest keep their
            // current ones.
            try
            {
                for (int i = 0; i < Features.TriggerCount; ++i)
                {
                    m_triggersDataSet[i].Source = (SignalDrop)info.GetInt32("trig" + i + "Src");
                    m_triggersDataSet[i].Edge = (ActiveSignal)info.GetInt32("trig" + i + "Edge");
                    m_triggersDataSet[i].Action = (TriggerAction)info.GetInt32("trig" + i + "Action");
                    m_triggersDataSet[i].DelayCount = info.GetInt32("trig" + i + "DelayPerChan");
                    m_triggersDataSet[i].SaveTo(TBfdUdCounterCtrl.getTrigger(NativeCtrl, i));
                }
            }
            catch (SerializationException)
            { }

            // Assigning Enabled when it is already true runs its setter again, after all the
            // settings above have been written.
            if (Enabled)
                Enabled = true;
        }

        /// <summary>
        /// The native subscription is tied to the first managed handler for this id. Later handlers
        /// only extend the multicast delegate.
        /// </summary>
        private void addEventHandler(EventId id, ref EventHandler<BfdCntrEventArgs> handlers, EventHandler<BfdCntrEventArgs> x)
        {
            bool first = (handlers == null);
            handlers += x;
            if (first)
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
        }
        /// <summary>
        /// The native subscription is removed only when the last managed handler goes. Removing
        /// from an empty list does nothing.
        /// </summary>
        private void removeEventHandler(EventId id, ref EventHandler<BfdCntrEventArgs> handlers, EventHandler<BfdCntrEventArgs> x)
        {
            if (handlers != null)
            {
                handlers -= x;
                if (handlers == null)
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        void OnNativeEvent(IntPtr sender, ref TBfdCntrEventArgs args, IntPtr userParam)
        {
            // Events that arrive while the control is idle are dropped.
            if (IsIdle())
                return;
            EventHandler<BfdCntrEventArgs> handlers;
            // The event id is shifted by the channel number, so subtracting the channel gives back
            // the base id. For example, Id = EvtCiDataReady + 2 with Channel 2 selects DataReady.
            // Ids that map to none of the four events are ignored.
            switch (args.Id - args.Channel)
            {
                case EventId.EvtCiDataReady:      handlers = m_dataReady; break;
                case EventId.EvtCiOverrun:        handlers = m_overrun; break;
                case EventId.EvtCiCacheOverflow:  handlers = m_cacheOverflow; break;
                case EventId.EvtCntrStopped:      handlers = m_stopped; break;
                default:                         handlers = null; break;
            }
            // A local copy of the handler field is checked and invoked. The args carry the
            // original per-channel id together with the channel, offset and count.
            if (handlers != null)
                handlers(this, new BfdCntrEventArgs(args.Id, args.Channel, args.Offset, args.Count));
        }

        public override object[] GetSupportedValues(ITypeDescriptorContext context)
        {
            String propertyName = context.PropertyDescriptor.Name;
            switch (propertyName)
            {
                // The sample clock sources come from the first entry of EcSampleClockSources.
                case "SampleClkSrc":
                    SignalDrop[] src = Features.EcSampleClockSources[0];
                    // When the device lists no sources, a single SigInvalid entry is offered so
                    // the editor still has something to show.
                    return (src == null) ? ListablePropertyItem.BuildItems(new SignalDrop[]{SignalDrop.SigInvalid}) : ListablePropertyItem.BuildItems(src);
                default:
                    return base.GetSupportedValues(context);
            }
        }
        #region private members
        /// <summary>
        /// Used by Trigger and Trigger1 to get a cached wrapper per index, built over the data set
        /// from InitializeControl.
        /// </summary>
        protected Trigger getTrigger(int idx)
        {
            // Indexes 4 and above, or any index before initialization, return null. Negative
            // indexes are not checked here.
            if (idx >= LordaViaApi.MAX_TRIG_COUNT || !Initialized)
                return null;
            // Created on first use and reused afterward. DeinitializeControl discards the whole
            // array.
            if (m_triggers[idx] == null)
                m_triggers[idx] = new Trigger(this, m_triggersDataSet[idx], TBfdUdCounterCtrl.getTrigger(NativeCtrl, idx), idx);
            return m_triggers[idx];
        }

        /// <summary>
        /// Caches created in InitializeControl or on first access, and set back to null in
        /// DeinitializeControl.
        /// </summary>
        UdChannel[] m_channels;
        UdChannelDataSet m_chanDataset;
        Trigger[] m_triggers;
        TriggerDataSet[] m_triggersDataSet;
        Record m_record;
        RecordDataSet m_recordDataSet;

        /// <summary>
        /// Last known settings, refreshed from native by the runtime getters and served as-is at
        /// design time and during serialization.
        /// </summary>
        SignalDrop m_sampleClkSrc;
        double m_sampleClkRate;
        byte[] m_channelMap;
        #endregion

    }
}
