using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Represents a control used in buffered AI background operation.
    /// </summary>
    /// <remarks>
    /// <para>A buffered analog input (AI) control implements buffered AI through the driver,
    /// and records the data into the system buffer. When it throws an event, it notifies
    /// the users to retrieve the data from buffer through extra invoking.</para>
    /// <para>Before set properties, the user should make sure the control is not working by
    /// monitoring the value of "State" property.</para>
    /// </remarks>
    [ToolboxBitmap(typeof(BufferedAiCtrl), "Icon.BufferedAiCtrl.bmp")]
    [DesignerAttribute("Automation.LordaVia.Design.BufferedAiDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")] 
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("DataReady")]
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public class BufferedAiCtrl : AiCtrlBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of BufferedAiCtrl class.
        /// </summary>
        public BufferedAiCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedAi);
            // The delegate is kept in a field so the same instance is registered and unregistered
            // with the native control, and so it stays reachable while native code can call it.
            m_nativeDelegate = new BfdAiEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Initializes a new instance of BufferedAiCtrl class.
        /// </summary>
        /// <param name="container">A container for BufferedAiCtrl.</param>
        public BufferedAiCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedAi);
            // Kept in a field for the same reason as in the parameterless constructor: one
            // delegate instance for add and remove, held for the lifetime of the control.
            m_nativeDelegate = new BfdAiEventDelegate(OnNativeEvent);
        }
        #endregion

        #region Properties
        [Browsable(false)]
        public IntPtr Buffer
        {
            get
            {
                return TBufferedAiCtrl.getBuffer(NativeCtrl);
            }
        }
        [Browsable(false)]
        public int BufferCapacity
        {
            get
            {
                return TBufferedAiCtrl.getBufferCapacity(NativeCtrl);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether it is circular buffer.
        /// </summary>
        [Description("Streaming or not.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Streaming
        {
            get
            {
                return m_streaming;
            }
            set
            {
                // Changing the buffer mode while acquiring is refused with ErrorFuncBusy; the
                // cached flag and the native setting are only written when the control is not
                // running.
                if (IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                // The cached flag is what SerializeControl saves, so it is set together with the
                // native setting to keep both in step.
                m_streaming = value;
                TBufferedAiCtrl.setStreaming(NativeCtrl, value);
            }
        }

        /// <summary>
        /// Gets scan channel settings.
        /// </summary>
        [Description("Scan channel settings.")]
        public ScanChannel ScanChannel
        {
            get
            {
                // Created lazily and only when the device supports buffered AI; otherwise the
                // property returns null, and the data set it wraps exists only after
                // InitializeControl succeeded.
                if (Features.BufferedAiSupported && m_scanChannel == null)
                {
                    m_scanChannel = new ScanChannel(this, m_scanChannelDataSet, TBufferedAiCtrl.getScanChannel(NativeCtrl));
                }
                return m_scanChannel;
            }
        }

        /// <summary>
        /// Gets convert clock settings.
        /// </summary>
        [Description("Convert clock settings.")]
        public ConvertClock ConvertClock
        {
            get
            {
                // Returns null when buffered AI is unsupported, like ScanChannel.
                if (Features.BufferedAiSupported && m_cnvtClock == null)
                {
                    m_cnvtClock = new ConvertClock(this, m_cnvtClockDataSet, TBufferedAiCtrl.getConvertClock(NativeCtrl));
                }
                return m_cnvtClock;
            }
        }

        /// <summary>
        /// Gets scan clock settings.
        /// </summary>
        [Description("Scan clock settings.")]
        public ScanClock ScanClock
        {
            get
            {
                // Gated on burst scan support rather than buffered AI support, because the scan
                // clock data set is only built when BurstScanSupported is true.
                if (Features.BurstScanSupported && m_scanClock == null)
                {
                    m_scanClock = new ScanClock(this, m_scanClockDataSet, TBufferedAiCtrl.getScanClock(NativeCtrl));
                }
                return m_scanClock;
            }
        }

        /// <summary>
        /// Gets trigger settings.
        /// </summary>
        [Description("Trigger settings.")]
        public Trigger Trigger
        {
            get
            {
                return getTrigger(0);
            }
        }

        /// <summary>
        /// Gets trigger1 settings.
        /// </summary>
        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                return getTrigger(1);
            }
        }

        /// <summary>
        /// Gets trigger2 settings.
        /// </summary>
        [Description("Trigger2 settings.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Trigger Trigger2
        {
            get
            {
                return getTrigger(2);
            }
        }

        /// <summary>
        /// Gets trigger3 settings.
        /// </summary>
        [Description("Trigger3 settings.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Trigger Trigger3
        {
            get
            {
                return getTrigger(3);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Prepares the buffered AI operation. In this method, device driver allocates system buffer for DMA
        /// transfer, programs the DMA controller, initializes device's control registers such as counter and
        /// channel gain list, and locks the relevant resources for the control.
        /// </summary>
        /// <remarks>
        /// This method is optional, and can make the driver more efficient, furthermore, this method can return
        /// an error message, if there is an unsynchronized issue.
        /// If the control has not been prepared yet, the following operations(or methods), which causes changes of 
        /// control property(ies), will prepare the control simultaneously. 
        /// </remarks>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode Prepare()
        {
            return TBufferedAiCtrl.Prepare(NativeCtrl);
        }

        /// <summary>
        /// Runs the buffered AI operation. In the method, device driver programs the DMA controller, initializes device's 
        /// control registers such as counter and channel gain list, and alters device's status to Running(if the device 
        /// is already in Running status, the operation fails). This state means only this control can only run this device 
        /// so far. After finished all the operations, the current thread is blocked until the control's status shifted to Idle.
        /// </summary>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode RunOnce()
        {
            return TBufferedAiCtrl.RunOnce(NativeCtrl);
        }

        /// <summary>
        /// Runs the buffered AI operation. In the method, device driver programs the DMA controller, 
        /// initializes device's control registers such as counter and channel gain list, and alters device's 
        /// status to Running(if the device is already in Running status, the operation fails). This state means 
        /// only this control can only run this device so far.
        /// </summary>
        /// <remarks>
        /// Generally, you needn't start control before you get data. When the control finishes the processing 
        /// of start operation, it usually enters the Running or RunningOnce state. If you want to get data before
        /// the control stopped, you should start the control and wait until it entered the expected State.
        /// </remarks>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode Start()
        {
            return TBufferedAiCtrl.Start(NativeCtrl);
        }

        /// <summary>
        /// Stops the ongoing background operation of buffered AI. If there is not any operation or the control
        /// is stopped, the method goes back immediately.
        /// </summary>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode Stop()
        {
            return TBufferedAiCtrl.Stop(NativeCtrl);
        }

        /// <summary>
        /// Releases all resources that had be locked by the control. If an exception is thrown when method is called,
        /// please call this method to release resources.
        /// </summary>
        public void Release()
        {
            TBufferedAiCtrl.Release(NativeCtrl);
        }

        /// <summary>
        /// Reads raw data of 16 bits from the buffer.
        /// </summary>
        /// <param name="count">The count of samples to read.</param>
        /// <param name="rawData">Storage for the raw data; it must hold at least count samples.</param>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode GetData(int count, Int16[] rawData)
        {
            return NativeGetData(count, rawData);
        }

        /// <summary>
        /// Reads raw data of 32 bits from the buffer.
        /// </summary>
        /// <param name="count">The count of samples to read.</param>
        /// <param name="rawData">Storage for the raw data; it must hold at least count samples.</param>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode GetData(int count, Int32[] rawData)
        {
            return NativeGetData(count, rawData);
        }

        /// <summary>
        /// Reads scaled data from the buffer.
        /// </summary>
        /// <param name="count">The count of samples to read.</param>
        /// <param name="scaledData">Storage for the scaled data; it must hold at least count samples.</param>
        /// <returns>Returns the execution status.</returns>
        public ErrorCode GetData(int count, Double[] scaledData)
        {
            return NativeGetData(count, scaledData);
        }

        /// <summary>
        /// Shared by the GetData forms. dt gives the native side the element type of data by its
        /// size in bytes: 2 for raw Int16, 4 for raw Int32, 8 for scaled Double.
        /// </summary>
        private unsafe ErrorCode NativeGetData<T>(int count, T[] data) where T : unmanaged
        {
            // The driver writes count items into the pinned array, so a shorter array is refused.
            if (data != null && data.Length < count)
                return ErrorCode.ErrorBufferTooSmall;
            fixed (T* p = data)
            {
                return TBufferedAiCtrl.GetData(NativeCtrl, sizeof(T), count, p);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool GetBufferState(out int count, out int offset)
        {
            // A nonzero native status maps to true; count and offset come straight from the native
            // call.
            return TBufferedAiCtrl.GetBufferStatus(NativeCtrl, out count, out offset) != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete. Use 'GetBufferState' instead.")]
        public ErrorCode GetEventStatus(EventId id, out int status)
        {
            // Only the data-ready id yields a status, which is the buffered sample count; every
            // other id leaves status at 0, and Success is always returned.
            status = 0;
            if (id == EventId.EvtBufferedAiDataReady)
            {
                int offset;
                GetBufferState(out status, out offset);
            }
            return ErrorCode.Success;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode RunOnce(bool asynchronous)
        {
            // The asynchronous form is emulated as a non-streaming Start, so it returns without
            // waiting for the run to finish.
            if (!asynchronous)
                return RunOnce();

            // Setting Streaming throws ErrorFuncBusy if the control is already running, before
            // Start is attempted.
            Streaming = false;
            return Start(); 
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode Run()
        {
            // Streaming must be set before Start because the setter refuses changes once running.
            Streaming = true;
            return Start(); 
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode GetData(int offset, int count, Int16[] rawData)
        {
            // The offset argument is ignored; data is read by count only.
            return GetData(count, rawData);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode GetData(int offset, int count, Int32[] rawData)
        {
            return GetData(count, rawData);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode GetData(int offset, int count, Double[] scaledData)
        {
            return GetData(count, scaledData);
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when buffered AI has filled the specified amount of data in the system buffer.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> DataReady
        {
            add
            {
                // The native callback is registered only when the first handler for this event id
                // is added; see addEventHandler.
                addEventHandler(EventId.EvtBufferedAiDataReady, ref m_dataReady, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedAiDataReady, ref m_dataReady, value);
            }
        }

        /// <summary>
        /// Occurs when an overrun is detected while acquiring samples. It means that new conversion data has been already
        /// overwritten in the buffer.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> Overrun
        {
            add
            {
                addEventHandler(EventId.EvtBufferedAiOverrun, ref m_overrun, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedAiOverrun, ref m_overrun, value);
            }
        }

        /// <summary>
        /// Occurs when the cache to transfer the temporary data of the driver is overflow. If this happens, please
        /// call the 'Stop()' to stop this process, as well as reconfigure some conditions to eliminate this exception if
        /// needed.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> CacheOverflow
        {
            add
            {
                addEventHandler(EventId.EvtBufferedAiCacheOverflow, ref m_cacheOverflow, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedAiCacheOverflow, ref m_cacheOverflow, value);
            }
        }

        /// <summary>
        /// Occurs when Buffered AI process is stopped. When the control finish the operation or the process is terminated with 
        /// an exception, this control will throw it. The process can be stopped by driver, Stop method, or Cleanup method as well.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> Stopped
        {
            add
            {
                addEventHandler(EventId.EvtBufferedAiStopped, ref m_stopped, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedAiStopped, ref m_stopped, value);
            }
        }

        /// <summary>
        /// Occurs when the burn-out signal of any active channel of the device is detected.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> BurnOut
        {
            add
            {
                addEventHandler(EventId.EvtBufferedAiBurnOut, ref m_burnOut, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedAiBurnOut, ref m_burnOut, value);
            }
        }
        #endregion

        #region Feature members
        protected override bool InitializeControl()
        {
            // Returns false when buffered AI is unsupported, leaving every data set null, so
            // property getters and serialization must not run in that state.
            if (!base.InitializeControl())
                return false;

            if (!Features.BufferedAiSupported)
                return false;

            m_scanChannelDataSet = new ScanChannelDataSet(TBufferedAiCtrl.getScanChannel(NativeCtrl));
            m_cnvtClockDataSet = new ConvertClockDataSet(TBufferedAiCtrl.getConvertClock(NativeCtrl));
            // The scan clock data set stays null without burst scan support; every later use
            // checks BurstScanSupported first.
            if(Features.BurstScanSupported)
                m_scanClockDataSet = new ScanClockDataSet(TBufferedAiCtrl.getScanClock(NativeCtrl));
            // Always four slots to match getTrigger's fixed range, but only the first TriggerCount
            // are filled; higher slots stay null.
            m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_TRIG_COUNT];
            for (int i = 0; i < Features.TriggerCount; i++)
            {
                m_triggersDataSet[i] = new TriggerDataSet(TBufferedAiCtrl.getTrigger(NativeCtrl, i));
            }
            // Streaming starts as false on every initialization, regardless of the native setting.
            m_streaming = false;
            return true;
        }

        protected override void DeinitializeControl()
        {
            base.DeinitializeControl();
            // Wrappers are cleared along with their data sets so the lazy getters rebuild them
            // against fresh data on the next initialization.
            m_scanChannel = null;
            m_scanChannelDataSet = null;
            m_cnvtClock = null;
            m_cnvtClockDataSet = null;
            m_scanClock = null;
            m_scanClockDataSet = null;
            m_triggers = null;
            m_triggersDataSet = null;
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing beyond the base state is written for an uninitialized control or a device
            // opened read-only, and DeserializeControl applies the same test, so the two stay symmetric.
            if(!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // The key names here must match those read in DeserializeControl; renaming one loses
            // that setting on load.
            info.AddValue("samplesPerChan", m_scanChannelDataSet.Samples);
            info.AddValue("sectionPerChan", m_scanChannelDataSet.Interval);
            info.AddValue("channelStart", m_scanChannelDataSet.ChannelStart);
            info.AddValue("channelCount", m_scanChannelDataSet.ChannelCount);
            info.AddValue("streaming", m_streaming);

            info.AddValue("cnvtClkSrc", m_cnvtClockDataSet.Source);
            info.AddValue("cnvtClkRate", m_cnvtClockDataSet.Rate);
            // Scan clock keys are present only for burst-scan devices, so readers must apply the
            // same feature test.
            if (Features.BurstScanSupported)
            {
                info.AddValue("scanClkSrc", m_scanClockDataSet.Source);
                info.AddValue("scanClkRate", m_scanClockDataSet.Rate);
                info.AddValue("scanCount", m_scanClockDataSet.ScanCount);
            }
            // One key set per supported trigger, named by index, such as "trig0Src" or
            // "trig1Level".
            for (int i = 0; i < Features.TriggerCount; i++)
            {
                info.AddValue(String.Format("trig{0}Src", i), m_triggersDataSet[i].Source);
                info.AddValue(String.Format("trig{0}Edge", i), m_triggersDataSet[i].Edge);
                info.AddValue(String.Format("trig{0}Level", i), m_triggersDataSet[i].Level);
                info.AddValue(String.Format("trig{0}Action", i), m_triggersDataSet[i].Action);
                info.AddValue(String.Format("trig{0}DelayPerChan", i), m_triggersDataSet[i].DelayCount);
                info.AddValue(String.Format("trig{0}HysteresisIndex", i), m_triggersDataSet[i].HysteresisIndex);
                info.AddValue(String.Format("trig{0}FilterType", i), m_triggersDataSet[i].FilterType);
                info.AddValue(String.Format("trig{0}FilterCutoffFreq", i), m_triggersDataSet[i].FilterCutoffFreq);
            }
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // Scan channel keys have no fallback: a missing key throws SerializationException out
            // of this method.
            m_scanChannelDataSet.Samples = info.GetInt32("samplesPerChan");
            m_scanChannelDataSet.Interval = info.GetInt32("sectionPerChan");
            m_scanChannelDataSet.ChannelStart = info.GetInt32("channelStart");
            m_scanChannelDataSet.ChannelCount = info.GetInt32("channelCount");
            // The restored values are pushed to the native scan channel before the remaining
            // settings are read.
            m_scanChannelDataSet.SaveTo(TBufferedAiCtrl.getScanChannel(NativeCtrl));
            // Older saved data may lack the "streaming" key; on SerializationException the current
            // streaming setting is kept.
            try
            {
                m_streaming = info.GetBoolean("streaming");
                TBufferedAiCtrl.setStreaming(NativeCtrl, m_streaming);
            }
            catch (SerializationException)
            { 
            }

            m_cnvtClockDataSet.Source = (SignalDrop)info.GetInt32("cnvtClkSrc");
            m_cnvtClockDataSet.Rate = info.GetDouble("cnvtClkRate");
            m_cnvtClockDataSet.SaveTo(TBufferedAiCtrl.getConvertClock(NativeCtrl));
            if (Features.BurstScanSupported)
            {
                m_scanClockDataSet.Source = (SignalDrop)info.GetInt32("scanClkSrc");
                m_scanClockDataSet.Rate = info.GetDouble("scanClkRate");
                m_scanClockDataSet.ScanCount = info.GetInt32("scanCount");
                m_scanClockDataSet.SaveTo(TBufferedAiCtrl.getScanClock(NativeCtrl));
            }

            //Backwards-compatibility with the former single-trigger keys
            if (Features.TriggerSupported)
            {
                // Reads the single-trigger key names into trigger 0; if any key is missing,
                // whatever was read before it is kept and the rest are skipped.
                try
                {
                    m_triggersDataSet[0].Source = (SignalDrop)info.GetInt32("trigSrc");
                    m_triggersDataSet[0].Edge = (ActiveSignal)info.GetInt32("trigEdge");
                    m_triggersDataSet[0].Level = info.GetDouble("trigLevel");
                    m_triggersDataSet[0].Action = (TriggerAction)info.GetInt32("trigAction");
                    m_triggersDataSet[0].DelayCount = info.GetInt32("trigDelayPerChan");
                }
                catch (SerializationException)
                { 
                }
            }
            // Indexed keys are read after the single-trigger ones, so when both exist the indexed
            // values win for trigger 0.
            for (int i = 0; i < Features.TriggerCount; i++)
            {
                // A missing key stops the reads for that trigger only; fields read before it keep
                // their new values and the others keep their current values.
                try
                {
                    m_triggersDataSet[i].Source = (SignalDrop)info.GetInt32(String.Format("trig{0}Src", i));
                    m_triggersDataSet[i].Edge = (ActiveSignal)info.GetInt32(String.Format("trig{0}Edge", i));
                    m_triggersDataSet[i].Level = info.GetDouble(String.Format("trig{0}Level", i));
                    m_triggersDataSet[i].Action = (TriggerAction)info.GetInt32(String.Format("trig{0}Action", i));
                    m_triggersDataSet[i].DelayCount = info.GetInt32(String.Format("trig{0}DelayPerChan", i));
                    m_triggersDataSet[i].HysteresisIndex = info.GetDouble(String.Format("trig{0}HysteresisIndex", i));
                    m_triggersDataSet[i].FilterType = (FilterType)info.GetInt32(String.Format("trig{0}FilterType", i));
                    m_triggersDataSet[i].FilterCutoffFreq = info.GetDouble(String.Format("trig{0}FilterCutoffFreq", i));
                }
                catch (SerializationException)
                { 
                }
                // Written to the native trigger even when some keys were missing, so the native
                // side always matches the data set.
                m_triggersDataSet[i].SaveTo(TBufferedAiCtrl.getTrigger(NativeCtrl, i));
            }
        }

        private void addEventHandler(EventId id, ref EventHandler<BfdAiEventArgs> handlers, EventHandler<BfdAiEventArgs> x)
        {
            // The native subscription is per event id, so it is added only on the transition from
            // no handlers to one.
            bool first = (null == handlers);
            handlers = (EventHandler<BfdAiEventArgs>)System.Delegate.Combine(handlers, x);
            if (first)
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
        }
        private void removeEventHandler(EventId id, ref EventHandler<BfdAiEventArgs> handlers, EventHandler<BfdAiEventArgs> x)
        {
            // Removing from an empty list does nothing and never touches the native subscription.
            if (null != handlers)
            {
                handlers = (EventHandler<BfdAiEventArgs>)System.Delegate.Remove(handlers, x);
                // The native subscription is dropped only when the last managed handler is
                // removed, mirroring addEventHandler.
                if (null == handlers)
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TBfdAiEventArgs args, IntPtr userParam)
        {
            // Callbacks arriving while the control is idle are dropped, including any that come in
            // after it stopped.
            if (IsIdle())
                return;
            // The handler list is copied to a local first, so a concurrent unsubscribe cannot null
            // it between the check and the call.
            EventHandler<BfdAiEventArgs> curHandlers = null;   //we must cache the event in case it becomes null when fire
            switch (args.Id)
            {
                case EventId.EvtBufferedAiDataReady: curHandlers = m_dataReady; break;
                case EventId.EvtBufferedAiOverrun: curHandlers = m_overrun; break;
                case EventId.EvtBufferedAiStopped: curHandlers = m_stopped; break;
                case EventId.EvtBufferedAiCacheOverflow: curHandlers = m_cacheOverflow; break;
                case EventId.EvtBufferedAiBurnOut: curHandlers = m_burnOut; break;
                default:
                    break;
            }
            if (curHandlers != null)
                curHandlers(this, new BfdAiEventArgs(args.Id, args.Offset, args.Count, args.MarkCount));
        }
        #endregion

        #region Member methods
        /// <summary>
        /// Gets trigger.
        /// </summary>
        /// <param name="trigIdx">index of trigger. Start from 0.</param>
        /// <returns>A trigger.</returns>
        protected Trigger getTrigger(int trigIdx)
        {
            // Indices 4 and up, or at or above TriggerCount, return null; a negative index throws
            // from the array access.
            if (trigIdx >= LordaViaApi.MAX_TRIG_COUNT || trigIdx >= Features.TriggerCount) return null;
            if (m_triggers == null)
            {
                m_triggers = new Trigger[LordaViaApi.MAX_TRIG_COUNT];
            }
            if (m_triggers[trigIdx] == null)
            {
                // The wrapper is bound to the cached data set for this index.
                m_triggers[trigIdx] = new Trigger(
                    this, 
                    m_triggersDataSet[trigIdx], 
                    TBufferedAiCtrl.getTrigger(NativeCtrl, trigIdx),
                    trigIdx);
            }
            return m_triggers[trigIdx];
        }
        #endregion

        #region Fields
        private ScanChannel m_scanChannel;
        private ScanChannelDataSet m_scanChannelDataSet;
        private ConvertClock m_cnvtClock;
        private ConvertClockDataSet m_cnvtClockDataSet;
        private ScanClock m_scanClock;
        private ScanClockDataSet m_scanClockDataSet;
        private Trigger[] m_triggers;
        private TriggerDataSet[] m_triggersDataSet;
        bool m_streaming;

        private event EventHandler<BfdAiEventArgs> m_dataReady;
        private event EventHandler<BfdAiEventArgs> m_overrun;
        private event EventHandler<BfdAiEventArgs> m_cacheOverflow;
        private event EventHandler<BfdAiEventArgs> m_stopped;
        private event EventHandler<BfdAiEventArgs> m_burnOut;
        private BfdAiEventDelegate m_nativeDelegate;
        #endregion
    }

    /// <summary>
    /// Provide arguments for <see cref="BufferedAiCtrl"/> event.
    /// </summary>
    public class BfdAiEventArgs : EventArgs
    {
        [System.Obsolete("Obsoleted, for compatible only")]
        public BfdAiEventArgs(EventId id, int offset, int count)
        {
            m_id = id;
            m_offset = offset;
            m_count = count;
            // Mark count defaults to 0 for callers using the three-argument form.
            m_markCount = 0;
        }

        /// <summary>
        /// Initializes a new instance of the BfdAiEventArgs class with
        /// specified data.
        /// </summary>
        /// <param name="id">The id of the event that occurs.</param>
        /// <param name="markCount">Mark count of channels(mark data count = count / channelCount * markCount).</param>
        public BfdAiEventArgs(EventId id, int offset, int count, int markCount)
        {
            m_id = id;
            m_offset = offset;
            m_count = count;
            m_markCount = markCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Offset
        {
            get { return m_offset; }
            set { m_offset = value; }
        }

        /// <summary>
        /// Gets number of Samples buffered in the system buffer.
        /// </summary>
        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }

        public int MarkCount
        {
            get { return m_markCount; }
            set { m_markCount = value; }
        }

        public EventId Id
        {
            get { return m_id; }
            set { m_id = value; }
        }
    
        #region Fields
        EventId m_id;
        int m_offset;
        int m_count;
        int m_markCount;
        #endregion
    }
}
