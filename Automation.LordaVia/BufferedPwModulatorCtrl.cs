/*
 * Wraps a native buffered pulse-width-modulation counter as a designer-friendly component. Most
 * settings properties mirror native values in private fields: outside design mode their getters
 * reread the native value, and their setters refuse changes while the control is running before
 * writing through. InitializeControl fills those fields and the channel and trigger data sets, and
 * DeinitializeControl disables the counter and drops them. SerializeControl and DeserializeControl
 * persist the fields under fixed keys. Managed events are registered natively only while they have
 * subscribers. A single native callback routes each event to its handler chain by subtracting the
 * channel from the event id.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>
    /// Component for buffered PWM output; it asks the base class for the BufferedPwmOut capability
    /// and keeps a cached copy of each native setting so design mode can work without reading from
    /// a device.
    /// </summary>
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(EventCounterCtrl), "Icon.EventCounterCtrl.bmp")]
    [Designer("Automation.LordaVia.Design.BufferedPwModulatorDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [System.ComponentModel.DefaultProperty("SelectedDevice")]
    public class BufferedPwModulatorCtrl : CntrCtrlBase
    {
        #region Object Model

        /// <summary>
        /// Creates the native control for the buffered PWM scenario. It also creates the one
        /// callback delegate that is reused for every native event registration, so the same
        /// instance can later be removed.
        /// </summary>
        public BufferedPwModulatorCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedPwModulator);
            m_nativeDelegate = new BfdCntrEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, for a component placed in a designer
        /// container.
        /// </summary>
        public BufferedPwModulatorCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = Automation.LordaVia.TDaqCtrlBase.Create(Scenario.SceBufferedPwModulator);
            m_nativeDelegate = new BfdCntrEventDelegate(OnNativeEvent);
        }

        // Objects for setting
        [Description("Event counting channel settings.")]
        public PoChannel[] Channels
        {
            get
            {
                // Before initialization there is no channel data set, so no channel objects can be
                // built.
                if (!Initialized)
                {
                    return null;
                }
                // Channel objects are built once, one per possible channel, and then cached until
                // DeinitializeControl clears the array.
                if (m_channels == null)
                {
                    m_channels = new PoChannel[Features.ChannelCountMax];
                    IntPtr chans = TBfdPwModulatorCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        // Each channel wraps its own native item but shares the data set that
                        // serialization reads and writes.
                        m_channels[i] = new PoChannel(this, m_chanDataset, TArray.getItem(chans, i));
                    }
                }
                return m_channels;
            }
        }

        [Description("Trigger settings.")]
        public Trigger Trigger
        {
            get
            {
                // Trigger and Trigger1 are the trigger objects for indices 0 and 1; both are null
                // before initialization.
                return getTrigger(0);
            }
        }

        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                return getTrigger(1);
            }
        }

        [Description("The length of working buffer that driver prepared for each channel")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Samples
        {
            get
            {
                // In design mode there is no device to read, so the value last stored in the field
                // is returned instead.
                if(!Designing) m_samples = TBfdPwModulatorCtrl.getSamples(NativeCtrl);

                return m_samples;
            }
            set
            {
                // Changing the sample count while running throws ErrorFuncBusy; the cached field
                // is updated before the native write.
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                m_samples = value;
                TBfdPwModulatorCtrl.setSamples(NativeCtrl, value);
            }
        }

        [Description("The data count of each channel the driver used to generate 'DataReady' event")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int IntervalCount
        {
            get
            {
                // Same caching pattern as Samples: the native value is read outside design mode,
                // otherwise the field is returned.
                if(!Designing) m_interval = TBfdPwModulatorCtrl.getIntervalCount(NativeCtrl);

                return m_interval;
            }
            set
            {
                // Throws ErrorFuncBusy while running, so the DataReady interval can only change
                // while the control is stopped.
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                m_interval = value;
                TBfdPwModulatorCtrl.setIntervalCount(NativeCtrl, value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Streaming or not.")]
        public bool Streaming
        {
            get
            {
                // Outside design mode the streaming flag is refreshed from the native control on
                // every read.
                if(!Designing) m_streaming = TBfdPwModulatorCtrl.getStreaming(NativeCtrl);

                return m_streaming;
            }
            set
            {
                // Throws ErrorFuncBusy while running; the flag is cached and then written to the
                // native control.
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                m_streaming = value;
                TBfdPwModulatorCtrl.setStreaming(NativeCtrl, value);
            }
        }

		[EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
		[Description("The source of sampling clock.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalDrop SampleClkSrc
        {
            get
            {
                // The clock source is reread from the native control except in design mode.
                if (!Designing) m_sampleClkSrc = TBfdPwModulatorCtrl.getSampleClkSrc(NativeCtrl);

                return m_sampleClkSrc;
            }
            set
            {
                // Throws ErrorFuncBusy while running. Valid choices for this property come from
                // GetSupportedValues.
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                m_sampleClkSrc = value;
                TBfdPwModulatorCtrl.setSampleClkSrc(NativeCtrl, value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The sampling clock rate.")]
        public double SampleClkRate
        {
            get
            {
                // The rate is reread from the native control except in design mode.
                if(!Designing) m_sampleClkRate = TBfdPwModulatorCtrl.getSampleClkRate(NativeCtrl);

                return m_sampleClkRate;
            }
            set
            {
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // Out-of-range rates are clamped to the device's SampleClockRange rather than
                // rejected. With a range of 1 to 1000, a value of 5000 is stored and sent as 1000,
                // and 0.5 becomes 1.
                MathInterval range = (MathInterval)ReadFeature("SampleClockRange");
                if (value < range.Min)
                {
                    value = range.Min;
                }
                else if (value > range.Max)
                {
                    value = range.Max;
                }

                m_sampleClkRate = value;
                TBfdPwModulatorCtrl.setSampleClkRate(NativeCtrl, value);
            }
        }

        [Description("Enabled channels.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public byte[] ChannelMap
        {
            get
            {
                // The map array is only allocated by InitializeControl, so null is returned before
                // that.
                if (!Initialized) return null;

                if (!Designing)
                {
                    TBfdPwModulatorCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
                // A copy is returned so that callers editing the array cannot change the cached
                // map without going through the setter.
                return (byte[])m_channelMap.Clone();
            }
            set
            {
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                // Only the overlapping part is copied. With an 8-entry map and a 3-byte value,
                // entries 0 to 2 are replaced and entries 3 to 7 keep their old values; extra
                // bytes in a longer value are ignored.
                Array.Copy(value, m_channelMap, Math.Min(value.Length, m_channelMap.Length));
                TBfdPwModulatorCtrl.setChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);

                // After the write the map is read back from the native control, so the field holds
                // what the driver kept. In design mode there is no read-back, and the map is
                // passed to Resync_CH_Start_Count instead.
                if (!Designing)
                {
                    TBfdPwModulatorCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
                else
                {
                    Resync_CH_Start_Count(m_channelMap);
                }
            }
        }

		[EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
		[Description("The start channel to operate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public override int ChannelStart
        {
            get
            {
                return base.ChannelStart;
            }
            set
            {
                // Changing the start channel changes which channels are enabled. The map is
                // therefore reloaded from the driver, or in design mode rebuilt from the new start
                // and count.
                base.ChannelStart = value;
                if (!Designing)
                {
                    TBfdPwModulatorCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
                else
                {
                    ResyncChannelMap(ChannelStart, ChannelCount, m_channelMap);
                }
            }
        }

		[EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
		[Description("The count of channel to operate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public override int ChannelCount
        {
            get
            {
                return base.ChannelCount;
            }
            set
            {
                // Same as ChannelStart: after the base setter runs, the channel map is reloaded or
                // rebuilt so it matches the new count.
                base.ChannelCount = value;
                if (!Designing)
                {
                    TBfdPwModulatorCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
                else
                {
                    ResyncChannelMap(ChannelStart, ChannelCount, m_channelMap);
                }
            }
        }

        [Browsable(false)]
        public int BufferCapacity
        {
            get
            {
                // The capacity is not cached; every read goes to the native control, including in
                // design mode.
                return TBfdPwModulatorCtrl.getBufferCapacity(NativeCtrl);
            }
        }
        
        #endregion

        #region Methods

        public ErrorCode Prepare()
        {
            // Passes straight to the native control and returns its error code without throwing.
            return TBfdPwModulatorCtrl.Prepare(NativeCtrl);
        }
        public void Release()
        {
            TBfdPwModulatorCtrl.Release(NativeCtrl);
        }

        /// <summary>
        /// Write the pulse widths of a channel to the buffer.
        /// </summary>
        /// <param name="channel">
        /// The channel whose data is written.
        /// </param>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="dataBuffer">
        /// Value array to be set; it must hold at least count values.
        /// </param>
        public unsafe ErrorCode SetData(int channel, int count, PulseWidth[] dataBuffer)
        {
            // Pinning keeps the array from moving while the native call reads through the pointer.
            // A null or empty array gives a null pointer, and count is not checked against the
            // array length here.
            fixed (PulseWidth* p = dataBuffer)
            {
                return TBfdPwModulatorCtrl.SetData(NativeCtrl, channel, count, p);
            }
        }

        #endregion

        #region Events


        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> DataTransmitted
        {
            // Each event shares the add and remove helpers, which register the native callback
            // only for the first subscriber and remove it after the last one leaves.
            add
            {
                addEventHandler(EventId.EvtCoDataTransmitted, ref m_dataTransmitted, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtCoDataTransmitted, ref m_dataTransmitted, value);
            }
        }

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> Underrun
        {
            add
            {
                addEventHandler(EventId.EvtCoUnderrun, ref m_underrun, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtCoUnderrun, ref m_underrun, value);
            }
        }

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> CacheEmptied
        {
            add
            {
                addEventHandler(EventId.EvtCoCacheEmptied, ref m_cacheEmptied, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtCoCacheEmptied, ref m_cacheEmptied, value);
            }
        }

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> TransitStopped
        {
            add
            {
                addEventHandler(EventId.EvtCoTransStopped, ref m_transStopped, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtCoTransStopped, ref m_transStopped, value);
            }
        }

        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> Stopped
        {
            add
            {
                addEventHandler(EventId.EvtCntrStopped, ref m_stopped, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtCntrStopped, ref m_stopped, value);
            }
        }

        #endregion

        protected override CounterCapability WantedCapability()
        {
            // Tells the base class which counter capability the selected device must offer for
            // this control.
            return CounterCapability.BufferedPwmOut;
        }

        protected override bool InitializeControl()
        {
            // If the base initialization fails, none of the fields below are set and the control
            // stays uninitialized.
            if (!base.InitializeControl())
            {
                return false;
            }

            m_chanDataset = new PoChannelDataSet(TBfdPwModulatorCtrl.getChannels(NativeCtrl));
            
            // Trigger objects are created later by getTrigger; only their data sets are filled
            // now, one for each native trigger index.
            m_triggers = new Trigger[LordaViaApi.MAX_TRIG_COUNT];
            m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_TRIG_COUNT];
            for (int i = 0; i < LordaViaApi.MAX_TRIG_COUNT; ++i)
            {
                m_triggersDataSet[i] = new TriggerDataSet(TBfdPwModulatorCtrl.getTrigger(NativeCtrl, i));
            }

            // The cached fields start from the device's current values, so design-mode reads and
            // serialization have real values to use.
            m_samples = TBfdPwModulatorCtrl.getSamples(NativeCtrl);
            m_interval = TBfdPwModulatorCtrl.getIntervalCount(NativeCtrl);
            m_streaming = TBfdPwModulatorCtrl.getStreaming(NativeCtrl);
            m_sampleClkSrc = TBfdPwModulatorCtrl.getSampleClkSrc(NativeCtrl);
            m_sampleClkRate = TBfdPwModulatorCtrl.getSampleClkRate(NativeCtrl);

            // The map holds one byte per possible channel and is filled from the native control.
            m_channelMap = new byte[Features.ChannelCountMax];
            TBfdPwModulatorCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
            return true;
        }

        protected override void DeinitializeControl()
        {
            // The native counter is disabled before the base teardown runs.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);

            base.DeinitializeControl();

            // Dropping the cached objects means the Channels and trigger getters rebuild them
            // against the native control after the next initialization.
            m_channels = null;
            m_chanDataset = null;
            m_triggers = null;
            m_triggersDataSet = null;
            m_channelMap = null;
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Settings are written only for an initialized control whose device is not
            // opened read-only. In any other state only the base settings are stored.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Values come from the cached fields, not from a fresh native read. These key names
            // must match the ones DeserializeControl reads.
            info.AddValue("noiseFiltered", m_chanDataset.NoiseFiltered);

            info.AddValue("samplesPerCH", m_samples);
            info.AddValue("sectionPerCH", m_interval);
            info.AddValue("streaming", m_streaming);
            info.AddValue("sampleClkSrc", m_sampleClkSrc);
            info.AddValue("sampleClkRate", m_sampleClkRate);
            info.AddValue("channelMap", m_channelMap);

            // Only the device's TriggerCount triggers are stored, with keys such as "trig0Src" and
            // "trig1Edge".
            for (int i = 0; i < Features.TriggerCount; ++i)
            {
                info.AddValue("trig" + i + "Src", m_triggersDataSet[i].Source);
                info.AddValue("trig" + i + "Edge", m_triggersDataSet[i].Edge);
                info.AddValue("trig" + i + "Action", m_triggersDataSet[i].Action);
                info.AddValue("trig" + i + "DelayPerChan", m_triggersDataSet[i].DelayCount);
            }
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            // The same guard as in SerializeControl, so nothing is read from a stream that was
            // never written for this state.
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Noise filter flags are restored into the shared channel data set and pushed to the
            // native channels.
            m_chanDataset.NoiseFiltered = (bool[])info.GetValue("noiseFiltered", typeof(bool[]));
            m_chanDataset.SaveTo(TBfdPwModulatorCtrl.getChannels(NativeCtrl));

            m_samples = info.GetInt32("samplesPerCH");
            m_interval = info.GetInt32("sectionPerCH");
            m_streaming = info.GetBoolean("streaming");
            m_sampleClkSrc = (SignalDrop)info.GetInt32("sampleClkSrc");
            m_sampleClkRate = info.GetDouble("sampleClkRate");
            // The stored map replaces the array outright, so its length is the one that was saved.
            // That length is then used in the native write below.
            m_channelMap = (byte[])info.GetValue("channelMap", typeof(byte[]));

            // Each restored value is written to the native control, so the device matches the
            // cached fields.
            TBfdPwModulatorCtrl.setSamples(NativeCtrl, m_samples);
            TBfdPwModulatorCtrl.setIntervalCount(NativeCtrl, m_interval);
            TBfdPwModulatorCtrl.setStreaming(NativeCtrl, m_streaming);
            TBfdPwModulatorCtrl.setSampleClkSrc(NativeCtrl, m_sampleClkSrc);
            TBfdPwModulatorCtrl.setSampleClkRate(NativeCtrl, m_sampleClkRate);
            TBfdPwModulatorCtrl.setChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);

            try
            {
                // Each trigger's settings go into its shared data set and are then saved to the
                // native trigger. A missing key throws SerializationException, which ends the loop
                // quietly; triggers restored before that point keep their new settings, and the
                // rest keep their current ones.
                for (int i = 0; i < Features.TriggerCount; ++i)
                {
                    m_triggersDataSet[i].Source = (SignalDrop)info.GetInt32("trig" + i + "Src");
                    m_triggersDataSet[i].Edge = (ActiveSignal)info.GetInt32("trig" + i + "Edge");
                    m_triggersDataSet[i].Action = (TriggerAction)info.GetInt32("trig" + i + "Action");
                    m_triggersDataSet[i].DelayCount = info.GetInt32("trig" + i + "DelayPerChan");
                    m_triggersDataSet[i].SaveTo(TBfdPwModulatorCtrl.getTrigger(NativeCtrl, i));
                }
            }
            catch (SerializationException) { }

            // Assigning Enabled while it is already true runs its setter again, after the native
            // settings above have been written.
            if (this.Enabled)
            {
                this.Enabled = true;
            }
        }

        private void addEventHandler(EventId id, ref EventHandler<BfdCntrEventArgs> handlers, EventHandler<BfdCntrEventArgs> x)
        {
            // Emptiness is checked before adding, so the native registration happens once per
            // event id, when the chain goes from none to one handler.
            bool empty = handlers == null;
            handlers += x;

            if (empty)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id, ref EventHandler<BfdCntrEventArgs> handlers, EventHandler<BfdCntrEventArgs> x)
        {
            // With no handlers there is nothing to remove and no native registration to drop.
            if (handlers == null) return;

            handlers -= x;

            // Once the last handler is gone the chain becomes null, and the native registration
            // for this id is removed using the same delegate instance that was added.
            if (handlers == null)
            {
                TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TBfdCntrEventArgs args, IntPtr userParam)
        {
            // Native events that arrive while the control is idle are ignored.
            if (IsIdle()) return;

            EventHandler<BfdCntrEventArgs> events;
            // The native id carries the channel number as an offset, so subtracting it recovers
            // the base event. For example, EvtCoUnderrun + 3 with channel 3 maps to EvtCoUnderrun.
            // The args passed on still carry the original, offset id.
            switch ((EventId)((int)args.Id - args.Channel))
            {
                case EventId.EvtCoDataTransmitted:
                    events = m_dataTransmitted;
                    break;

                case EventId.EvtCoUnderrun:
                    events = m_underrun;
                    break;

                case EventId.EvtCoCacheEmptied:
                    events = m_cacheEmptied;
                    break;

                case EventId.EvtCoTransStopped:
                    events = m_transStopped;
                    break;

                case EventId.EvtCntrStopped:
                    events = m_stopped;
                    break;

                default:
                    events = null;
                    break;
            }
            // The chain is copied into a local first, so an unsubscribe after the switch cannot
            // make it null before Invoke.
            if (events != null)
            {
                events.Invoke(this, new BfdCntrEventArgs(args.Id, args.Channel, args.Offset, args.Count));
            }
        }

        public override object[] GetSupportedValues(ITypeDescriptorContext context)
        {
            SignalDrop[] supported;
            switch (context.PropertyDescriptor.Name)
            {
                // Only the clock source list is supplied here, taken from the first entry of
                // EcSampleClockSources. If that entry is null, a one-element array holding the
                // default SignalDrop value is offered.
                case nameof(SampleClkSrc):
                    supported = Features.EcSampleClockSources[0];
                    return ListablePropertyItem.BuildItems(supported ?? new SignalDrop[1]);

                default:
                    // Every other listable property uses the base class's list.
                    return base.GetSupportedValues(context);
            }
        }

        protected Trigger getTrigger(int idx)
        {
            // Indices 4 and above, or any index before initialization, return null. Trigger
            // objects are created lazily and cached for each index.
            if (idx >= LordaViaApi.MAX_TRIG_COUNT || !Initialized)
            {
                return null;
            }
            if (m_triggers[idx] == null)
            {
                // The new Trigger gets the same data set entry that serialization reads and
                // writes, so restored settings and the trigger object stay in step.
                m_triggers[idx] = new Trigger(this, m_triggersDataSet[idx], TBfdPwModulatorCtrl.getTrigger(NativeCtrl, idx), idx);
            }
            return m_triggers[idx];
        }

        // Temporal
        private PoChannel[] m_channels;
        /// <summary>
        /// Shared by every PoChannel and holds the noise filter flags that are serialized.
        /// </summary>
        private PoChannelDataSet m_chanDataset;
        /// <summary>
        /// Lazily filled by getTrigger, one slot per native trigger index.
        /// </summary>
        private Trigger[] m_triggers;
        /// <summary>
        /// One entry per native trigger index, built in InitializeControl; serialization uses only
        /// the first TriggerCount entries.
        /// </summary>
        private TriggerDataSet[] m_triggersDataSet;
        /// <summary>
        /// Cached setting values: refreshed by getters outside design mode, set by setters and
        /// deserialization, and written out by SerializeControl.
        /// </summary>
        private int m_samples;
        private int m_interval;
        private bool m_streaming;
        private SignalDrop m_sampleClkSrc;
        private double m_sampleClkRate;
        /// <summary>
        /// One byte per channel, sized to ChannelCountMax at initialization; the getter returns
        /// copies of it.
        /// </summary>
        private byte[] m_channelMap;

        #region Native event delegate

        /// <summary>
        /// One handler chain per event. A null chain means the matching native event is not
        /// registered.
        /// </summary>
        private EventHandler<BfdCntrEventArgs> m_dataTransmitted;
        private EventHandler<BfdCntrEventArgs> m_underrun;
        private EventHandler<BfdCntrEventArgs> m_cacheEmptied;
        private EventHandler<BfdCntrEventArgs> m_transStopped;
        private EventHandler<BfdCntrEventArgs> m_stopped;
        
        // Save the delegate of native method, to keep that delegate from garbage collection
        private BfdCntrEventDelegate m_nativeDelegate;

        #endregion
    }
}
