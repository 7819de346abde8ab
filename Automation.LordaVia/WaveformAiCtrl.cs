using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;

namespace Automation.LordaVia
{
    /// <summary>
    /// Represents a control for Waveform analog input.
    /// </summary>
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("DataReady")]
    [ToolboxBitmap(typeof(WaveformAiCtrl), "Icon.WaveformAiCtrl.bmp")]
    [Designer("Automation.LordaVia.Design.WaveformAiDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    public class WaveformAiCtrl : AiCtrlBase
    {
        public WaveformAiCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceWaveformAi);
            // The delegate is kept in a field so the same instance is passed to both
            // addEventHandler and removeEventHandler, and stays alive while the native side holds
            // it.
            m_nativeDelegate = new BfdAiEventDelegate(this.OnNativeEvent);
        }

        public WaveformAiCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceWaveformAi);
            m_nativeDelegate = new BfdAiEventDelegate(this.OnNativeEvent);
        }

        #region Properties

        /// <summary>
        /// Gets the sample buffer of the control.
        /// </summary>
        [Browsable(false)]
        public IntPtr Buffer
        {
            get { return TWaveformAiCtrl.getBuffer(NativeCtrl); }
        }

        /// <summary>
        /// Gets the sample buffer capacity of the control.
        /// </summary>
        [Browsable(false)]
        public int BufferCapacity
        {
            get { return TWaveformAiCtrl.getBufferCapacity(NativeCtrl); }
        }

        /// <summary>
        /// A/D conversion settings.
        /// </summary>
        [Description("A/D conversion settings.")]
        public Conversion Conversion
        {
            get
            {
                // When buffered AI is unsupported this stays null, and so does the returned value.
                if (Features.BufferedAiSupported && m_conversion == null)
                {
                    m_conversion = new Conversion(this,
                                              m_conversionDataSet,
                                              TWaveformAiCtrl.getConversion(NativeCtrl)
                                              );
                }
                return m_conversion;
            }
        }

        /// <summary>
        /// A/D buffer settings.
        /// </summary>
        [Description("A/D buffer settings.")]
        public Record Record
        {
            get
            {
                // Created once and cached; null when buffered AI is unsupported.
                if (Features.BufferedAiSupported && m_record == null)
                {
                    m_record = new Record(this,
                                        m_recordDataSet,
                                        TWaveformAiCtrl.getRecord(NativeCtrl)
                                        );
                }
                return m_record;
            }
        }

        /// <summary>
        /// Trigger settings.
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
        /// Trigger1 settings.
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
        /// Trigger2 settings.
        /// </summary>
        [Browsable(false)]
        [Description("Trigger2 settings.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Trigger Trigger2
        {
            get
            {
                return getTrigger(2);
            }
        }

        /// <summary>
        /// Trigger3 settings.
        /// </summary>
        [Browsable(false)]
        [Description("Trigger3 settings.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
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
        /// Prepares the control to start the acquisition.
        /// </summary>
        /// <remarks>
        /// Using this method to acquire multiple buffers data, we must disable Record.EndlessLoop property
        /// </remarks>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred.
        /// </returns>
        public ErrorCode Prepare()
        {
            return TWaveformAiCtrl.Prepare(NativeCtrl);
        }

        /// <summary>
        /// Starts the acquisition.
        /// </summary>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred.
        /// </returns>
        public ErrorCode Start()
        {
            return TWaveformAiCtrl.Start(NativeCtrl);
        }

        /// <summary>
        /// Stops the acquisition.
        /// </summary>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred.
        /// </returns>
        public ErrorCode Stop()
        {
            return TWaveformAiCtrl.Stop(NativeCtrl);
        }

        /// <summary>
        /// Releases the resources of this object.
        /// </summary>
        public void Release()
        {
            TWaveformAiCtrl.Release(NativeCtrl);
        }

        /// <summary>
        /// Reads raw sample data from the buffer without waiting.
        /// </summary>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="rawData">Storage the raw data.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred.
        /// </returns>
        unsafe public ErrorCode GetData(int count, short[] rawData)
        {
            return NativeGetData(count, rawData, 0, null, null, null, null);
        }

        /// <summary>
        /// Reads raw sample data from the buffer, optionally waiting until we read the specified number of samples.
        /// </summary>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="rawData">Storage the raw data.</param>
        /// <param name="timeout">Time in millisecond to wait until reading the specified number of samples. Zero means non waiting.</param>
        /// <param name="returned">Actually returned sample count.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred. 
        /// </returns>
        unsafe public ErrorCode GetData(int count, short[] rawData, int timeout, out int returned)
        {
            int returned2;
            // The native call writes the count through a pointer to a local, which is then copied
            // to the out parameter.
            ErrorCode ret = NativeGetData(count, rawData, timeout, &returned2, null, null, null);
            returned = returned2;
            return ret;
        }

        /// <summary>
        /// Reads raw sample data from the buffer without waiting.
        /// </summary>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="rawData">Storage the raw data.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred. 
        /// </returns>
        unsafe public ErrorCode GetData(int count, int[] rawData)
        {
            return NativeGetData(count, rawData, 0, null, null, null, null);
        }

        /// <summary>
        /// Reads raw sample data from the buffer, optionally waiting until we read the specified number of samples.
        /// </summary>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="rawData">Storage the raw data.</param>
        /// <param name="timeout">Time in millisecond to wait until reading the specified number of samples. Zero means non waiting.</param>
        /// <param name="returned">Actually returned sample count.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred. 
        /// </returns>
        unsafe public ErrorCode GetData(int count, int[] rawData, int timeout, out int returned)
        {
            int returned2;
            ErrorCode ret = NativeGetData(count, rawData, timeout, &returned2, null, null, null);
            returned = returned2;
            return ret;
        }

        /// <summary>
        /// Reads scaled sample data from the buffer without waiting.
        /// </summary>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="scaledData">Storage the scaled data.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred. 
        /// </returns>
        unsafe public ErrorCode GetData(int count, double[] scaledData)
        {
            return NativeGetData(count, scaledData, 0, null, null, null, null);
        }

        /// <summary>
        /// Reads scaled sample data from the buffer, optionally waiting until we read the specified number of samples.
        /// </summary>
        /// <param name="count">The to be read count of sample.</param>
        /// <param name="scaledData">Storage the scaled data.</param>
        /// <param name="timeout">Time in millisecond to wait until reading the specified number of samples. Zero means non waiting.</param>
        /// <param name="returned">Actually returned sample count.</param>
        /// <returns>
        /// <see cref="ErrorCode.Success"/>: no error occurs.
        /// Others: An error has occurred. 
        /// </returns>
        unsafe public ErrorCode GetData(int count, double[] scaledData, int timeout, out int returned)
        {
            int returned2;
            ErrorCode ret = NativeGetData(count, scaledData, timeout, &returned2, null, null, null);
            returned = returned2;
            return ret;
        }

        /// <summary>
        /// Gets the buffered scan's state.
        /// </summary>
        /// <param name="count">The count of sample already be acquired.</param>
        /// <param name="offset">The main Buffer offset.</param>
        /// <returns>
        /// true: the returned sample already deprecated, we had miss some samples.
        /// false:no error occurs. 
        /// </returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetBufferState(out int count, out int offset)
        {
            // A nonzero native status is reported as true, meaning samples were missed.
            return 0 != TWaveformAiCtrl.GetBufferStatus(NativeCtrl, out count, out offset);
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when specified number sample of data be converted completely into buffer for reading.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> DataReady
        {
            add { addEventHandler(EventId.EvtBufferedAiDataReady, ref m_dataReady, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiDataReady, ref m_dataReady, value); }
        }

        /// <summary>
        /// Occurs when A/D overrun.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> Overrun
        {
            add { addEventHandler(EventId.EvtBufferedAiOverrun, ref m_overrun, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiOverrun, ref m_overrun, value); }
        }

        /// <summary>
        /// Occurs when buffered AI's cache overflow.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> CacheOverflow
        {
            add { addEventHandler(EventId.EvtBufferedAiCacheOverflow, ref m_cacheOverflow, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiCacheOverflow, ref m_cacheOverflow, value); }
        }

        /// <summary>
        /// Occurs when buffered AI is stopped.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> Stopped
        {
            add { addEventHandler(EventId.EvtBufferedAiStopped, ref m_stopped, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiStopped, ref m_stopped, value); }
        }

        /// <summary>
        /// Occurs when buffered AI is burned out.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> BurnOut
        {
            add { addEventHandler(EventId.EvtBufferedAiBurnOut, ref m_burnOut, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiBurnOut, ref m_burnOut, value); }
        }

        /// <summary>
        /// Occurs when buffered AI time stamp overrun.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> TimeStampOverrun
        {
            add { addEventHandler(EventId.EvtBufferedAiTimeStampOverrun, ref m_tmstampOverrun, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiTimeStampOverrun, ref m_tmstampOverrun, value); }
        }

        /// <summary>
        /// Occurs when buffered AI cache overflow of time stamp.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> TimeStampCacheOverflow
        {
            add { addEventHandler(EventId.EvtBufferedAiTimeStampCacheOverflow, ref m_tmstampCacheOverflow, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiTimeStampCacheOverflow, ref m_tmstampCacheOverflow, value); }
        }

        /// <summary>
        /// Occurs when overrun of buffered AI mark.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> MarkOverrun
        {
            add { addEventHandler(EventId.EvtBufferedAiMarkOverrun, ref m_markOverrun, value); }
            remove { removeEventHandler(EventId.EvtBufferedAiMarkOverrun, ref m_markOverrun, value); }
        }

        #endregion

        #region Protected members

        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }

            if (!Features.BufferedAiSupported)
            {
                return false;
            }

            // A base channel count of zero passes the maximum channel count on to the conversion
            // data set; any other base passes zero.
            int maxChannelCount = Features.ChannelCountBase == 0 ?
                          Features.ChannelCountMax : 0;

            m_conversionDataSet = new ConversionDataSet(
                                                TWaveformAiCtrl.getConversion(NativeCtrl),
                                                maxChannelCount);
            m_recordDataSet = new RecordDataSet(
                                                TWaveformAiCtrl.getRecord(NativeCtrl));

            // Always four slots, matching the four trigger properties, but only the first
            // Features.TriggerCount are filled; slots beyond it stay null.
            m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_TRIG_COUNT];
            for (int i = 0; i < Features.TriggerCount; i++)
            {
                m_triggersDataSet[i] = new TriggerDataSet(
                    TWaveformAiCtrl.getTrigger(NativeCtrl, i)
                    );
            }

            return true;
        }

        protected override void DeinitializeControl()
        {
            // The base is deinitialized first, then all cached wrappers and data sets are dropped
            // so the next InitializeControl rebuilds them.
            base.DeinitializeControl();
            m_conversion = null;
            m_conversionDataSet = null;
            m_record = null;
            m_recordDataSet = null;
            m_triggers = null;
            m_triggersDataSet = null;
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing beyond the base data is written for an uninitialized control or a read-only
            // device, so the data sets are not touched in that state.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            info.AddValue("cnvtClkSrc", m_conversionDataSet.ClockSource);
            info.AddValue("cnvtClkRate", m_conversionDataSet.ClockRate);
            info.AddValue("channelStart", m_conversionDataSet.ChannelStart);
            info.AddValue("channelCount", m_conversionDataSet.ChannelCount);
            // The channel map is optional in saved data; DeserializeControl tolerates its absence.
            if (m_conversionDataSet.ChannelMap != null)
            {
                info.AddValue("channelMap", m_conversionDataSet.ChannelMap);
            }

            info.AddValue("sectLength", m_recordDataSet.SectionLength);
            info.AddValue("sectCount", m_recordDataSet.SectionCount);
            info.AddValue("cycles", m_recordDataSet.Cycles);

            for (int i = 0; i < Features.TriggerCount; i++)
            {
                info.AddValue("trig" + i + "Src", m_triggersDataSet[i].Source);
                info.AddValue("trig" + i + "Edge", m_triggersDataSet[i].Edge);
                info.AddValue("trig" + i + "Level", m_triggersDataSet[i].Level);
                info.AddValue("trig" + i + "Action", m_triggersDataSet[i].Action);
                // The key name "DelayPerChan" stores DelayCount; the same key is read back in
                // DeserializeControl.
                info.AddValue("trig" + i + "DelayPerChan", m_triggersDataSet[i].DelayCount);
                info.AddValue("trig" + i + "HysteresisIndex", m_triggersDataSet[i].HysteresisIndex);
                info.AddValue("trig" + i + "FilterType", m_triggersDataSet[i].FilterType);
                info.AddValue("trig" + i + "FilterCutoffFreq", m_triggersDataSet[i].FilterCutoffFreq);
            }
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            // Must mirror the guard in SerializeControl; otherwise the reads below would look for
            // keys that were never written.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            m_conversionDataSet.ClockSource = (SignalDrop)info.GetInt32("cnvtClkSrc");
            m_conversionDataSet.ClockRate = info.GetDouble("cnvtClkRate");
            m_conversionDataSet.ChannelStart = info.GetInt32("channelStart");
            m_conversionDataSet.ChannelCount = info.GetInt32("channelCount");
            // A missing channel map raises SerializationException, which is swallowed so older
            // saved data without the key still loads. The previous map is kept.
            try
            {
                m_conversionDataSet.ChannelMap = (byte[])info.GetValue("channelMap", typeof(byte[]));
            }
            catch (SerializationException)
            {
            }
            // Conversion settings are pushed to the native object before the record settings are
            // read, so a missing record key leaves conversion already applied.
            m_conversionDataSet.SaveTo(TWaveformAiCtrl.getConversion(NativeCtrl));
            m_recordDataSet.SectionLength = info.GetInt32("sectLength");
            m_recordDataSet.SectionCount = info.GetInt32("sectCount");
            m_recordDataSet.Cycles = info.GetInt32("cycles");
            m_recordDataSet.SaveTo(TWaveformAiCtrl.getRecord(NativeCtrl));

            for (int i = 0; i < Features.TriggerCount; i++)
            {
                // Any missing trigger key abandons the remaining fields for this trigger, yet the
                // partly updated data set is still saved to the native trigger below.
                try
                {
                    m_triggersDataSet[i].Source = (SignalDrop)info.GetInt32("trig" + i + "Src");
                    m_triggersDataSet[i].Edge = (ActiveSignal)info.GetInt32("trig" + i + "Edge");
                    m_triggersDataSet[i].Level = info.GetDouble("trig" + i + "Level");
                    m_triggersDataSet[i].Action = (TriggerAction)info.GetInt32("trig" + i + "Action");
                    m_triggersDataSet[i].DelayCount = info.GetInt32("trig" + i + "DelayPerChan");
                    m_triggersDataSet[i].HysteresisIndex = info.GetDouble("trig" + i + "HysteresisIndex");
                    m_triggersDataSet[i].FilterType = (FilterType)info.GetInt32("trig" + i + "FilterType");
                    m_triggersDataSet[i].FilterCutoffFreq = info.GetDouble("trig" + i + "FilterCutoffFreq");
                }
                catch (SerializationException)
                {
                }
                m_triggersDataSet[i].SaveTo(TWaveformAiCtrl.getTrigger(NativeCtrl, i));
            }
        }

        #endregion

        #region Private members

        private void addEventHandler(EventId id,
                                     ref EventHandler<BfdAiEventArgs> handlers,
                                     EventHandler<BfdAiEventArgs> x)
        {
            // The native callback is registered only when the first handler for this event id is
            // added; later additions just extend the managed list.
            bool first = (handlers == null);
            handlers = (EventHandler<BfdAiEventArgs>)Delegate.Combine(handlers, x);
            if (first)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id,
                                        ref EventHandler<BfdAiEventArgs> handlers,
                                        EventHandler<BfdAiEventArgs> x)
        {
            if (handlers != null)
            {
                handlers = (EventHandler<BfdAiEventArgs>)Delegate.Remove(handlers, x);
                if (handlers == null)
                {
                    // The native callback is unregistered only once the last handler is gone.
                    // Removing a handler that was never added leaves the list unchanged and keeps
                    // the registration.
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Called from the native layer for every event registered in addEventHandler. The handler
        /// list is copied into a local before the null check, so a handler removed on another
        /// thread between check and call is still invoked once.
        /// </summary>
        private void OnNativeEvent(IntPtr sender, ref TBfdAiEventArgs args, IntPtr userParam)
        {
            // Events that arrive while the control is idle are dropped without reaching any
            // handler.
            if (IsIdle())
            {
                return;
            }

            EventHandler<BfdAiEventArgs> handlers = null;
            switch (args.Id)
            {
                case EventId.EvtBufferedAiDataReady:
                    handlers = m_dataReady;
                    break;
                case EventId.EvtBufferedAiOverrun:
                    handlers = m_overrun;
                    break;
                case EventId.EvtBufferedAiCacheOverflow:
                    handlers = m_cacheOverflow;
                    break;
                case EventId.EvtBufferedAiStopped:
                    handlers = m_stopped;
                    break;
                case EventId.EvtBufferedAiBurnOut:
                    handlers = m_burnOut;
                    break;
                case EventId.EvtBufferedAiTimeStampOverrun:
                    handlers = m_tmstampOverrun;
                    break;
                case EventId.EvtBufferedAiTimeStampCacheOverflow:
                    handlers = m_tmstampCacheOverflow;
                    break;
                case EventId.EvtBufferedAiMarkOverrun:
                    handlers = m_markOverrun;
                    break;
            }
            if (handlers != null)
            {
                // Offset, Count and MarkCount are copied out of the native struct, so handlers
                // never hold a reference to the native argument.
                handlers(this, new BfdAiEventArgs(args.Id, args.Offset, args.Count, args.MarkCount));
            }
        }

        #region Private Properties and Methods

        /// <summary>
        /// Shared by the GetData forms. dt gives the native side the element type of data by its
        /// size in bytes: 2 for raw short, 4 for raw int, 8 for scaled double. returned,
        /// startTime, markCount and markBuf may be null.
        /// </summary>
        unsafe private ErrorCode NativeGetData<T>(int count, T[] data, int timeout, int* returned,
                                                 double* startTime, int* markCount, DataMark* markBuf) where T : unmanaged
        {
            fixed (T* p = data)
            {
                return TWaveformAiCtrl.GetData(NativeCtrl, sizeof(T), count, p,
                                               timeout, returned, startTime, markCount, markBuf);
            }
        }

        /// <summary>
        /// Returns null for an index of four or more, for an index not below Features.TriggerCount,
        /// or before the control is initialized. Trigger objects are created lazily and cached
        /// per index.
        /// </summary>
        protected Trigger getTrigger(int trigIdx)
        {
            if (trigIdx >= LordaViaApi.MAX_TRIG_COUNT || trigIdx >= Features.TriggerCount || m_triggersDataSet == null)
            {
                return null;
            }

            if (m_triggers == null)
            {
                m_triggers = new Trigger[LordaViaApi.MAX_TRIG_COUNT];
            }
            if (m_triggers[trigIdx] == null)
            {
                m_triggers[trigIdx] = new Trigger(this,
                                                m_triggersDataSet[trigIdx],
                                                TWaveformAiCtrl.getTrigger(NativeCtrl, trigIdx),
                                                trigIdx
                                                );
            }
            return m_triggers[trigIdx];
        }

        event EventHandler<BfdAiEventArgs> m_dataReady;
        event EventHandler<BfdAiEventArgs> m_overrun;
        event EventHandler<BfdAiEventArgs> m_cacheOverflow;
        event EventHandler<BfdAiEventArgs> m_stopped;
        event EventHandler<BfdAiEventArgs> m_burnOut;
        event EventHandler<BfdAiEventArgs> m_tmstampOverrun;
        event EventHandler<BfdAiEventArgs> m_tmstampCacheOverflow;
        event EventHandler<BfdAiEventArgs> m_markOverrun;

        BfdAiEventDelegate m_nativeDelegate;

        private Conversion m_conversion;
        private ConversionDataSet m_conversionDataSet;

        private Record m_record;
        private RecordDataSet m_recordDataSet;

        private Trigger[] m_triggers;
        private TriggerDataSet[] m_triggersDataSet;

        #endregion

        #endregion
    }
}
