/*
 * Wraps a native buffered event-counting and pulse-width control as a designer component. The
 * constructors create the native object and a callback delegate; InitializeControl then builds
 * dataset objects and cached settings, which the property getters use to create channel, trigger
 * and record wrappers on first access, and DeinitializeControl discards them all. Sample-clock and
 * channel-map settings live in fields that serve as the design-time value, while at run time the
 * getters reread the native object. Event accessors register the single native callback per event
 * id, and OnNativeEvent routes native notifications to the matching managed event.
 * SerializeControl and DeserializeControl persist and reapply these settings under matching keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
    /// <summary>
    /// The control offers features for buffered event counting 
    /// and pulse width measurement, which include:
    /// <ul>
    /// <li>
    /// In buffered event counting (BEC) function, 
    /// users can specify start and stop events to 
    /// start counting and save the count value to 
    /// the on-board buffer memory compulsorily or 
    /// on specific conditions.
    /// </li>
    /// <li>
    /// In buffered pulse-width measurement (BPWM) 
    /// function, users can specify start and stop 
    /// conditions to start pulse-width measuring, 
    /// and save the measurements to the on-board 
    /// buffer memory compulsorily or on specific 
    /// conditions.
    /// </li>
    /// </ul>
    /// </summary>
    [ToolboxItem(true)]
    [Designer("Automation.LordaVia.Design.BufferedPwMeterDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DesignTimeVisible(true)]
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(EventCounterCtrl), "Icon.EventCounterCtrl.bmp")]
    public
    class BufferedPwMeterCtrl : CntrCtrlBase
    {
        //Construction\Destruction
        public BufferedPwMeterCtrl()
        {
            // The delegate is stored in a field so that the same instance is passed to the native
            // add and remove calls, and it stays reachable for as long as this control is.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedPwMeter);
            m_nativeDelegate = new BfdCntrEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Same setup as the parameterless constructor; the container is handed to the base
        /// constructor.
        /// </summary>
        public BufferedPwMeterCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedPwMeter);
            m_nativeDelegate = new BfdCntrEventDelegate(OnNativeEvent);
        }

        //Module properties 
        #region Module properties
        /// <summary>
        /// Event counting channel settings.
        /// </summary>
        [Description("Event counting channel settings.")]
        public PiChannel[] Channels
        {
            get
            {
                // Before initialization there is no dataset or feature data to build wrappers
                // from, so callers get null rather than an empty array.
                if (!Initialized) { return null; }

                // The array is built once and then reused; DeinitializeControl clears it, so the
                // next access after reinitializing builds wrappers over the new native channel
                // items.
                if (m_channels == null)
                {
                    // One wrapper per channel up to ChannelCountMax, all sharing m_chanDataset;
                    // for example, with ChannelCountMax 4 the wrappers take native items 0 to 3.
                    m_channels = new PiChannel[Features.ChannelCountMax];
                    nint channels = TBfdPwMeterCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; i++)
                    {
                        m_channels[i] =
                            new PiChannel(this, m_chanDataset, TArray.getItem(channels, i));
                    }
                }
                return m_channels;
            }
        }

        /// <summary>
        /// Trigger settings.
        /// </summary>
        [Description("Trigger settings.")]
        public Trigger Trigger
        {
             // Trigger is slot 0 and Trigger1 is slot 1; both return null when uninitialized or
             // when the slot is not below MAX_TRIG_COUNT.
             get { return getTrigger(0); }
        }

        /// <summary>
        /// Trigger1 settings.
        /// </summary>
        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get { return getTrigger(1); }
        }

        /// <summary>
        /// buffer settings.
        /// </summary>
        [Description("buffer settings.")]
        public Record Record
        {
            get
            {
                if (!Initialized) { return null; }

                // Built on first access and cleared by DeinitializeControl, like Channels.
                if (m_record == null)
                {
                    m_record = new Record(this, m_recordDataSet,
                        TBfdPwMeterCtrl.getRecord(NativeCtrl));
                }
                return m_record;
            }
        }

        /// <summary>
        /// The source of sampling clock.
        /// </summary>
        [Description("The source of sampling clock.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
            typeof(System.Drawing.Design.UITypeEditor))]
        public SignalDrop SampleClkSrc
        {
            get
            {
                // At design time the native value is not read, and the cached field is returned;
                // it is filled by InitializeControl, the setter or DeserializeControl.
                if (!Designing)
                {
                    m_sampleClkSrc = TBfdPwMeterCtrl.getSampleClkSrc(NativeCtrl);
                }
                
                return m_sampleClkSrc;
            }
            set
            {
                // A change while running is rejected with ErrorFuncBusy through
                // DaqException.xthrow.
                if (IsRunning()) { DaqException.xthrow(ErrorCode.ErrorFuncBusy); }

                // The field is written first, so a design-time read returns the new value even
                // though the getter does not consult the native object then.
                m_sampleClkSrc = value;
                TBfdPwMeterCtrl.setSampleClkSrc(NativeCtrl, value);
            }
        }

        /// <summary>
        /// The sampling clock rate.
        /// </summary>
        [Description("The sampling clock rate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SampleClkRate
        {
            get
            {
                if (!Designing)
                {
                    m_sampleClkRate = TBfdPwMeterCtrl.getSampleClkRate(NativeCtrl);
                }

                return m_sampleClkRate;
            }
            set
            {
                if (IsRunning()) { DaqException.xthrow(ErrorCode.ErrorFuncBusy); }

                // The value is clamped silently to the device's SampleClockRange rather than
                // rejected; for example, with a range of 1 to 1000, a value of 5000 becomes 1000
                // and 0.5 becomes 1.
                var range = (MathInterval)ReadFeature("SampleClockRange");
                if (value < range.Min)
                    value = range.Min;
                else if (value > range.Max)
                    value = range.Max;

                m_sampleClkRate = value;
                TBfdPwMeterCtrl.setSampleClkRate(NativeCtrl, value);
            }
        }

        /// <summary>
        /// Enabled channels.
        /// </summary>
        [Description("Enabled channels.")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] ChannelMap
        {
            get
            {
                if (!Initialized) { return null; }

                // At run time the cached map is refreshed from the native object before it is
                // returned.
                if (!Designing)
                {
                    TBfdPwMeterCtrl.getChannelMap(
                        NativeCtrl, m_channelMap.Length, m_channelMap);
                }
                // A copy is returned, so changing the returned array does not alter the cached
                // map; changes must go through the setter.
                return (byte[])m_channelMap.Clone();
            }
            set
            {
                if (IsRunning()) { DaqException.xthrow(ErrorCode.ErrorFuncBusy); }

                // At most m_channelMap.Length bytes are copied. With a map of length 8, an input
                // of length 3 overwrites only entries 0 to 2 and leaves 3 to 7 as they were, and a
                // longer input is truncated.
                Array.Copy(value, m_channelMap, Math.Min(value.Length, m_channelMap.Length));
                TBfdPwMeterCtrl.setChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);

                // At design time the new map is passed to Resync_CH_Start_Count. At run time the
                // map is reread from the native object, so the cache holds the native value after
                // the set.
                if (Designing)
                {
                    Resync_CH_Start_Count(m_channelMap);
                }
                else
                {
                    TBfdPwMeterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
            }
        }

        /// <summary>
        /// The start channel to operate.
        /// </summary>
        [Description("The start channel to operate.")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
            typeof(System.Drawing.Design.UITypeEditor))]
        public override int ChannelStart
        {
            get { return base.ChannelStart; }
            set
            {
                // After the base setter runs, the map is kept in step with the start and count: at
                // design time it is rebuilt from them, and at run time it is reread from the
                // native object.
                base.ChannelStart = value;

                if (Designing)
                {
                    ResyncChannelMap(ChannelStart, ChannelCount, m_channelMap);
                }
                else
                {
                    TBfdPwMeterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
            }
        }

        /// <summary>
        /// The count of channel to operate.
        /// </summary>
        [Description("The count of channel to operate.")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
            typeof(System.Drawing.Design.UITypeEditor))]
        public override int ChannelCount
        {
            get { return base.ChannelCount; }
            set
            {
                // Same follow-up as ChannelStart, so the start, the count and ChannelMap stay
                // consistent whichever of them is edited.
                base.ChannelCount = value;

                if (Designing)
                {
                    ResyncChannelMap(ChannelStart, ChannelCount, m_channelMap);
                }
                else
                {
                    TBfdPwMeterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
                }
            }
        }

        /// <summary>
        /// The capacity of the available on-board buffer size in scans.
        /// </summary>
        [Browsable(false)]
        public int BufferCapacity
        {
            // Not cached; each read queries the native object.
            get { return TBfdPwMeterCtrl.getBufferCapacity(NativeCtrl); }
        }

        /// <summary>
        /// Prepare the internal state of the control for run.
        /// 
        /// Notes:
        /// 1. Call this method to initialize the resource before calling Start().
        /// 2. It's recommended to call Release() to release resources when stopped.
        /// </summary>
        public ErrorCode Prepare()
        {
            // The native error code is returned as is instead of being thrown.
            return TBfdPwMeterCtrl.Prepare(NativeCtrl);
        }

        /// <summary>
        /// Release the buffered resources.
        /// 
        /// Notes:
        /// 1. It's recommended to call Release() to release resources when stopped.
        /// 2. This function will stop collecting immediately if collection is in progress.
        /// </summary>
        public void Release()
        {
            TBfdPwMeterCtrl.Release(NativeCtrl);
        }

        /// <summary>
        /// Reads the measured pulse widths of a channel from the buffer, optionally waiting until
        /// we read the specified number of samples.
        /// </summary>
        /// <param name="channel">The channel whose data is read.</param>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="dataBuffer">Storage the pulse widths.</param>
        /// <param name="timeout">Time in millisecond to wait until reading the specified number of samples. Zero means non waiting.</param>
        /// <param name="returned">Actually returned sample count.</param>
        /// <param name="startTime">The time of the first returned sample.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred.
        /// </returns>
        unsafe public ErrorCode GetData(int channel, int count, PulseWidth[] dataBuffer, int timeout, out int returned, out double startTime)
        {
            int returned2;
            double startTime2;
            ErrorCode ret;
            // Pinning keeps the array from moving while native code writes into it. A null or
            // empty dataBuffer gives a null pointer, and the native call receives only the
            // pointer, so count is not checked against dataBuffer.Length here.
            fixed (PulseWidth* p = dataBuffer)
            {
                ret = TBfdPwMeterCtrl.GetData(NativeCtrl, channel, count, p, timeout, &returned2, &startTime2);
            }
            // The out parameters are copied from the locals that the native call filled, whatever
            // ret holds.
            returned = returned2;
            startTime = startTime2;
            return ret;
        }
        #endregion

        //Module events 
        #region Module events.
        /// <summary>
        /// Occurs when counting data ready.
        /// </summary>
        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> DataReady
        {
            // Each accessor passes its own event id and backing field, and addEventHandler or
            // removeEventHandler decides whether the native side must be told.
            add { addEventHandler(EventId.EvtCiDataReady, ref m_dataReady, value); }
            remove { removeEventHandler(EventId.EvtCiDataReady, ref m_dataReady, value); }
        }

        /// <summary>
        /// Occurs when counter environment misexistence.
        /// </summary>
        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> Overrun
        {
            add { addEventHandler(EventId.EvtCiOverrun, ref m_overrun, value); }
            remove { removeEventHandler(EventId.EvtCiOverrun, ref m_overrun, value); }
        }

        /// <summary>
        /// Occurs when safe cache exhausted.
        /// </summary>
        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> CacheOverflow
        {
            add { addEventHandler(EventId.EvtCiCacheOverflow, ref m_cacheOverflow, value); }
            remove { removeEventHandler(EventId.EvtCiCacheOverflow, ref m_cacheOverflow, value); }
        }

        /// <summary>
        /// Occurs when counting ended.
        /// </summary>
        [Category("Buffered Counter Events")]
        public event EventHandler<BfdCntrEventArgs> Stopped
        {
            add { addEventHandler(EventId.EvtCntrStopped, ref m_stopped, value); }
            remove { removeEventHandler(EventId.EvtCntrStopped, ref m_stopped, value); }
        }
        #endregion
        
        //Override from super class 
        #region Override from super class
        protected override
        CounterCapability WantedCapability()
        {
            // Reports BufferedPwmIn to the base class as the capability this control needs.
            return CounterCapability.BufferedPwmIn;
        }

        protected override
        bool InitializeControl()
        {
            // If the base fails, false is returned before any dataset is created, so the fields
            // stay null.
            if (!base.InitializeControl()) { return false; }

            m_chanDataset = new PiChannelDataSet(TBfdPwMeterCtrl.getChannels(NativeCtrl));
            // Trigger wrappers start as null slots that getTrigger fills, while a dataset is
            // created now for every slot up to MAX_TRIG_COUNT.
            m_triggers = new Trigger[LordaViaApi.MAX_TRIG_COUNT];
            m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_TRIG_COUNT];
            for (var i = 0; i < LordaViaApi.MAX_TRIG_COUNT; ++i)
            {
                m_triggersDataSet[i] = new TriggerDataSet(TBfdPwMeterCtrl.getTrigger(NativeCtrl, i));
            }

            m_recordDataSet = new RecordDataSet(TBfdPwMeterCtrl.getRecord(NativeCtrl));

            // These reads seed the cached clock values that design-time getters return.
            m_sampleClkSrc = TBfdPwMeterCtrl.getSampleClkSrc(NativeCtrl);
            m_sampleClkRate = TBfdPwMeterCtrl.getSampleClkRate(NativeCtrl);

            // The map length is fixed at ChannelCountMax here, and this length is passed on each
            // native map get and set.
            m_channelMap = new byte[Features.ChannelCountMax];
            TBfdPwMeterCtrl.getChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);
            return true;
        }

        protected override
        void DeinitializeControl()
        {
            // The native counter is disabled before the base tears down.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);

            base.DeinitializeControl();

            // The caches are cleared so the lazy getters rebuild their wrappers over fresh native
            // pointers after the next InitializeControl.
            m_channels = null;
            m_chanDataset = null;
            m_triggers = null;
            m_triggersDataSet = null;
            m_record = null;
            m_recordDataSet = null;
            m_channelMap = null;
        }

        internal
        override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing device-specific is saved when the control is uninitialized or its device is
            // read-only; DeserializeControl skips the same cases, so the two stay in step.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // The keys written here must match those read in DeserializeControl.
            info.AddValue("noiseFiltered", m_chanDataset.NoiseFiltered);

            info.AddValue("sampleClkSrc", m_sampleClkSrc);
            info.AddValue("sampleClkRate", m_sampleClkRate);
            info.AddValue("channelMap", m_channelMap);

            info.AddValue("sectLength", m_recordDataSet.SectionLength);
            info.AddValue("sectCount", m_recordDataSet.SectionCount);
            info.AddValue("cycles", m_recordDataSet.Cycles);

            // The keys are numbered per trigger; for i = 1 they are "trig1Src", "trig1Edge",
            // "trig1Action" and "trig1DelayPerChan".
            for (int i = 0; i < Features.TriggerCount; ++i)
            {
                info.AddValue("trig" + i + "Src", m_triggersDataSet[i].Source);
                info.AddValue("trig" + i + "Edge", m_triggersDataSet[i].Edge);
                info.AddValue("trig" + i + "Action", m_triggersDataSet[i].Action);
                info.AddValue("trig" + i + "DelayPerChan", m_triggersDataSet[i].DelayCount);
            }
        }

        internal
        override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // Each group is first loaded into its dataset and then pushed to the native object
            // with SaveTo.
            m_chanDataset.NoiseFiltered = (bool[])info.GetValue("noiseFiltered", typeof(bool[]));
            m_chanDataset.SaveTo(TBfdPwMeterCtrl.getChannels(NativeCtrl));

            m_sampleClkSrc = (SignalDrop)info.GetInt32("sampleClkSrc");
            m_sampleClkRate = info.GetDouble("sampleClkRate");
            // The cached map is replaced by the stored array, and its length is the length passed
            // to setChannelMap.
            m_channelMap = (byte[])info.GetValue("channelMap", typeof(byte[]));
            TBfdPwMeterCtrl.setSampleClkSrc(NativeCtrl, m_sampleClkSrc);
            TBfdPwMeterCtrl.setSampleClkRate(NativeCtrl, m_sampleClkRate);
            TBfdPwMeterCtrl.setChannelMap(NativeCtrl, m_channelMap.Length, m_channelMap);

            m_recordDataSet.SectionLength = info.GetInt32("sectLength");
            m_recordDataSet.SectionCount = info.GetInt32("sectCount");
            m_recordDataSet.Cycles = info.GetInt32("cycles");
            m_recordDataSet.SaveTo(TBfdPwMeterCtrl.getRecord(NativeCtrl));

            // Only the trigger part tolerates a missing key. The SerializationException is
            // swallowed, so triggers already processed keep their restored values and later ones
            // are left unchanged. For example, if "trig1Src" is absent, trigger 0 is applied and
            // trigger 1 is untouched.
            try
            {
                for (int i = 0; i < Features.TriggerCount; ++i)
                {
                    m_triggersDataSet[i].Source =
                        (SignalDrop)info.GetInt32("trig" + i + "Src");
                    m_triggersDataSet[i].Edge =
                        (ActiveSignal)info.GetInt32("trig" + i + "Edge");
                    m_triggersDataSet[i].Action =
                        (TriggerAction)info.GetInt32("trig" + i + "Action");
                    m_triggersDataSet[i].DelayCount =
                        info.GetInt32("trig" + i + "DelayPerChan");
                    m_triggersDataSet[i].SaveTo(TBfdPwMeterCtrl.getTrigger(NativeCtrl, i));
                }
            }
            catch (SerializationException) { }
            // When the control is enabled, the Enabled setter runs again with true after the
            // native settings above have been replaced.
            if (Enabled)
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// The native callback is registered only when the first managed handler is added for an
        /// id. For example, two DataReady subscribers lead to a single native registration.
        /// </summary>
        void addEventHandler(
            EventId id, ref EventHandler<BfdCntrEventArgs> handlers, EventHandler<BfdCntrEventArgs> x)
        {
            bool firstReg = (handlers == null);
            handlers = (EventHandler<BfdCntrEventArgs>)Delegate.Combine(handlers, x);
            if (firstReg)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        /// <summary>
        /// The native callback is unregistered only when the last handler is removed. Removing a
        /// handler that was never added leaves the list non-null, so no native call is made.
        /// </summary>
        void removeEventHandler(
            EventId id, ref EventHandler<BfdCntrEventArgs> handlers, EventHandler<BfdCntrEventArgs> x)
        {
            if (handlers != null)
            {
                handlers = (EventHandler<BfdCntrEventArgs>)Delegate.Remove(handlers, x);
                if (handlers == null)
                {
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
                }
            }
        }

        void OnNativeEvent(
            nint sender, ref TBfdCntrEventArgs args, nint userParam)
        {
            // Native notifications are dropped while the control reports idle.
            if (IsIdle())
                return;

            EventHandler<BfdCntrEventArgs> handlers;

            // The native id is offset by the channel number, so subtracting it gives the base id.
            // For example, EvtCiDataReady + 2 on channel 2 matches the EvtCiDataReady case. Any
            // other id finds no handlers.
            switch (args.Id - args.Channel)
            {
                case EventId.EvtCiDataReady:
                    handlers = m_dataReady;
                    break;
                case EventId.EvtCiOverrun:
                    handlers = m_overrun;
                    break;
                case EventId.EvtCiCacheOverflow:
                    handlers = m_cacheOverflow;
                    break;
                case EventId.EvtCntrStopped:
                    handlers = m_stopped;
                    break;
                default:
                    handlers = null;
                    break;
            }

            // The managed arguments carry the native Id with its channel offset, not the base id
            // used for matching.
            handlers?.Invoke(this, new BfdCntrEventArgs(args.Id, args.Channel, args.Offset, args.Count));
        }

        public override object[] GetSupportedValues(ITypeDescriptorContext context)
        {
            // The list shown for a property is chosen by its name. SampleClkSrc takes the first
            // entry of EcSampleClockSources, and when that entry is null it offers one item
            // holding the default SignalDrop value.
            string propName = context.PropertyDescriptor.Name;
            switch (propName)
            {
                case "SampleClkSrc":
                    var data = Features.EcSampleClockSources[0];
                    return data == null
                        ? ListablePropertyItem.BuildItems(new SignalDrop[1])
                        : ListablePropertyItem.BuildItems(data);
                default:
                    return base.GetSupportedValues(context);
            }
        }
        # endregion

        //Member method
        #region Member methods
        protected
        Trigger getTrigger(int idx)
        {
            if (idx >= LordaViaApi.MAX_TRIG_COUNT || !Initialized)
                return null;

            // Wrappers are created lazily and cached per slot.
            if (m_triggers[idx] == null)
            {
                // The wrapper gets the slot's dataset, the native trigger pointer and its own
                // index, and it is cached until DeinitializeControl clears m_triggers.
                m_triggers[idx]
                    = new Trigger(this, m_triggersDataSet[idx],
                        TBfdPwMeterCtrl.getTrigger(NativeCtrl, idx), idx);
            }
            return m_triggers[idx];
        }
        # endregion

        //Generated member variables
        #region Generated member variables
        private PiChannel[] m_channels;
        /// <summary>
        /// Holds channel settings shared by every PiChannel wrapper; noise filtering from it is
        /// serialized.
        /// </summary>
        private PiChannelDataSet m_chanDataset;

        private Trigger[] m_triggers;
        /// <summary>
        /// One dataset per trigger slot, created in InitializeControl, read for serialization and
        /// applied during deserialization.
        /// </summary>
        private TriggerDataSet[] m_triggersDataSet;

        private Record m_record;
        private RecordDataSet m_recordDataSet;

        /// <summary>
        /// Cached clock settings: the design-time value, and the value written by serialization.
        /// </summary>
        private SignalDrop m_sampleClkSrc;
        private double m_sampleClkRate;

        /// <summary>
        /// Cached enabled-channel map of length ChannelCountMax, null while uninitialized.
        /// </summary>
        private byte[] m_channelMap;

        /// <summary>
        /// Backing handler lists; a null list means the native callback is not registered for that
        /// event id.
        /// </summary>
        private event EventHandler<BfdCntrEventArgs> m_dataReady;
        private event EventHandler<BfdCntrEventArgs> m_overrun;
        private event EventHandler<BfdCntrEventArgs> m_cacheOverflow;
        private event EventHandler<BfdCntrEventArgs> m_stopped;

        /// <summary>
        /// The single callback passed to every native add and remove call.
        /// </summary>
        private BfdCntrEventDelegate m_nativeDelegate;  
        #endregion
    }
}
