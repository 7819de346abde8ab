/*
 * Drives buffered analog input on a device module. Scan channel, convert clock, scan clock and two
 * trigger settings live in private fields, edited through explicit interface members that the
 * helper objects are constructed with. Each interface setter refuses changes while running and
 * drops the state to Idle, so the next Prepare writes the whole configuration, reads back what the
 * module kept and has the module allocate the sample buffer. Start and RunOnce prepare and then
 * run through StartBfdAi, while Stop and Release step back down. OnNativeEvents forwards module
 * events to the public events, and GetData copies samples out with wraparound and clears the
 * DataReady flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>
    /// Provides synchronous continuous gathering and buffering of analog input data.
    /// </summary>
    [ToolboxBitmap(typeof(BufferedAiCtrl), "Icon.BufferedAiCtrl.bmp")]
    [Designer("Automation.LordaVia.Design.BufferedAiDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("DataReady")]
    [DesignTimeVisible(true)]
    public class BufferedAiCtrl : AiCtrlBase, IConvertClock, IScanClock, IScanChannel, ITrigger
    {
        /// <summary>
        /// Tags given to each Trigger helper and passed back into the ITrigger members. Tag 0
        /// selects the first trigger's fields; any other value falls to the switch default and
        /// selects the second trigger's fields.
        /// </summary>
        private const int tagTrigger0 = 0;
        private const int tagTrigger1 = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="BufferedAiCtrl"/> class.
        /// </summary>
        public BufferedAiCtrl()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BufferedAiCtrl"/> class with the specified container.
        /// </summary>
        /// <param name="container">The System.ComponentModel.IContainer to the component to.</param>
        public BufferedAiCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {

        }

        #region Public Properties

        /// <summary>
        /// Gets the internal buffer of this instance.
        /// </summary>
        [Browsable(false)]
        public IntPtr Buffer
        {
            // IntPtr.Zero until Prepare succeeds, and reset to it by Release. The memory is handed
            // out by the module's BfdAiPrepare, so the pointer is only meaningful between those
            // two calls.
            get { return (m_dataPtr); }
        }

        /// <summary>
        /// Gets the capacity of the internal buffer, in samples.
        /// </summary>
        [Browsable(false)]
        public int BufferCapacity
        {
            // Computed from the current settings, so after a setter changes samples or channels it
            // can differ from the length Prepare last allocated. For example, 1024 samples per
            // channel times 4 channels gives 4096.
            get { return (this.m_samplesPerChan * this.m_channelCount); }
        }

        /// <summary>
        /// Gets the operating state of devices.
        /// </summary>
        [Browsable(false)]
        public new ControlState State
        {
            get
            {
                // The result of IsStateRunning is discarded; it is called before the state field
                // is returned, so the getter reports m_ctlState as it stands after that call.
                this.IsStateRunning();
                return (m_ctlState);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the acquired data is directly streamed to a file.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Streaming or not.")]
        public bool Streaming
        {
            get { return m_streaming; }
            set
            {
                // Refused only while running. Unlike the interface setters this one leaves the
                // state alone, because streaming is not written in Prepare; StartBfdAi reads it
                // when Start is called.
                if (this.IsStateRunning())
                {
                    throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
                }

                this.m_streaming = value;
            }
        }

        /// <summary>
        /// Gets the object that handles scan channel settings.
        /// </summary>
        [Description("Scan channel settings.")]
        public ScanChannel ScanChannel
        {
            get
            {
                // Built lazily and only when the device reports buffered AI support; otherwise
                // null is returned. The helper receives this instance as its IScanChannel.
                if (Features.BufferedAiSupported && m_scanChannel == null)
                {
                    m_scanChannel = new ScanChannel((IScanChannel)this);
                }
                return (m_scanChannel);
            }
        }

        /// <summary>
        /// Gets the object that handles convert clock settings.
        /// </summary>
        [Description("Convert clock settings.")]
        public ConvertClock ConvertClock
        {
            get
            {
                // Same lazy creation as ScanChannel, gated on buffered AI support, with this
                // instance as the IConvertClock.
                if (Features.BufferedAiSupported && m_cnvtClock == null)
                {
                    m_cnvtClock = new ConvertClock((IConvertClock)this);
                }
                return (m_cnvtClock);
            }
        }

        /// <summary>
        /// Gets the object that handles burst scan clock settings.
        /// </summary>
        [Description("Scan clock settings.")]
        public ScanClock ScanClock
        {
            get
            {
                // Gated on burst scan support instead, so devices without it get null here.
                if (Features.BurstScanSupported && m_scanClock == null)
                {
                    m_scanClock = new ScanClock((IScanClock)this);
                }

                return (m_scanClock);
            }
        }

        /// <summary>
        /// Gets the object that handles trigger settings.
        /// </summary>
        [Description("Trigger settings.")]
        public Trigger Trigger
        {
            get
            {
                if (Features.TriggerSupported && m_trigger == null)
                {
                    // The first trigger helper carries tag 0, so its calls reach the m_trig
                    // fields.
                    m_trigger = new Trigger((ITrigger)this, tagTrigger0);
                }

                return (m_trigger);
            }
        }

        /// <summary>
        /// Gets the object that handles reference trigger settings.
        /// </summary>
        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                if (Features.Trigger1Supported && m_trigger1 == null)
                {
                    // The second trigger helper carries tag 1 and is gated on its own feature
                    // flag; its calls reach the m_trig1 fields.
                    m_trigger1 = new Trigger((ITrigger)this, tagTrigger1);
                }

                return (m_trigger1);
            }
        }

        #endregion

        #region Imiplementation of IBfdAi

        /// <summary>
        /// Allocate buffered AI needed resource.
        /// </summary>
        /// <returns>Indicates if the operation is succeed.</returns>
        public ErrorCode Prepare()
        {
            ErrorCode errorCode;

            if (IsStateRunning())
            {
                // A running acquisition cannot be reconfigured, so this is reported as busy
                // instead of rewriting settings under it.
                errorCode = ErrorCode.ErrorFuncBusy;
            }
            else
            {
                // Ready means the current settings were already sent and the buffer allocated. Any
                // interface setter drops the state to Idle, which forces the full write below on
                // the next call.
                if (IsStateReady())   // has been prepared, no need to prepare again
                {
                    errorCode = ErrorCode.Success;  // return directly
                }
                else
                {
                    // The section size is stored per channel but written as a total; for example
                    // 512 per channel with 4 channels writes 2048.
                    Module.Property.Set(PropertyId.CFG_SectionDataCount, m_sectionPerChan * m_channelCount);
                    Module.Property.Set(PropertyId.CFG_ScanChannelStart, m_channelStart);
                    Module.Property.Set(PropertyId.CFG_ScanChannelCount, m_channelCount);

                    Module.Property.Set(PropertyId.CFG_ConvertClockSource, m_cnvtClkSrc);
                    Module.Property.Set(PropertyId.CFG_ConvertClockRatePerChannel, m_cnvtClkRate);

                    // Scan clock and trigger groups are written only when the device supports
                    // them, mirroring the checks in InitializeControl and serialization.
                    if (Features.BurstScanSupported)
                    {
                        Module.Property.Set(PropertyId.CFG_ScanClockSource, m_scanClkSrc);
                        Module.Property.Set(PropertyId.CFG_ScanClockRate, m_scanClkRate);
                        Module.Property.Set(PropertyId.CFG_ScanCount, m_scanCount);
                    }

                    if (Features.TriggerSupported)
                    {
                        Module.Property.Set(PropertyId.CFG_TriggerSource, m_trigSrc);
                        Module.Property.Set(PropertyId.CFG_TriggerSourceEdge, m_trigEdge);
                        Module.Property.Set(PropertyId.CFG_TriggerSourceLevel, m_trigLevel);
                        Module.Property.Set(PropertyId.CFG_TriggerAction, m_trigAction);
                        // In snapshot sampling the delay is written as a total across channels, so
                        // the per-channel value is multiplied, e.g. 10 with 4 channels writes 40.
                        // In other sampling modes it is written unchanged.
                        if (Features.SamplingMethod == AdSamplingMethod.SnapShot)
                        {
                            Module.Property.Set(PropertyId.CFG_TriggerDelayCount, m_trigDelayPerChan * m_channelCount);
                        }
                        else
                        {
                            Module.Property.Set(PropertyId.CFG_TriggerDelayCount, m_trigDelayPerChan);
                        }
                    }

                    if (Features.Trigger1Supported)
                    {
                        Module.Property.Set(PropertyId.CFG_TriggerSource1, m_trig1Src);
                        Module.Property.Set(PropertyId.CFG_TriggerSourceEdge1, m_trig1Edge);
                        Module.Property.Set(PropertyId.CFG_TriggerSourceLevel1, m_trig1Level);
                        Module.Property.Set(PropertyId.CFG_TriggerAction1, m_trig1Action);
                        // Same scaling as the first trigger, applied to the second trigger's
                        // delay.
                        if (Features.SamplingMethod == AdSamplingMethod.SnapShot)
                        {
                            Module.Property.Set(PropertyId.CFG_TriggerDelayCount1, m_trig1DelayPerChan * m_channelCount);
                        }
                        else
                        {
                            Module.Property.Set(PropertyId.CFG_TriggerDelayCount1, m_trig1DelayPerChan);
                        }
                    }

                    // The values are read back after the writes, so the fields hold what the
                    // module actually keeps, which may differ from what was written.
                    Module.Property.Get(PropertyId.CFG_ScanChannelStart, out m_channelStart);
                    Module.Property.Get(PropertyId.CFG_ScanChannelCount, out m_channelCount);

                    Module.Property.Get(PropertyId.CFG_ConvertClockRatePerChannel, out m_cnvtClkRate);

                    Module.Property.Get(PropertyId.CFG_ScanClockRate, out m_scanClkRate);

                    Module.Property.Get(PropertyId.CFG_TriggerSourceLevel, out m_trigLevel);
                    Module.Property.Get(PropertyId.CFG_TriggerDelayCount, out m_trigDelayPerChan);

                    Module.Property.Get(PropertyId.CFG_TriggerSourceLevel1, out m_trig1Level);
                    Module.Property.Get(PropertyId.CFG_TriggerDelayCount1, out m_trig1DelayPerChan);

                    // Undoes the snapshot scaling on the read-back delay totals, e.g. a module
                    // total of 40 with 4 channels stores 10 per channel again.
                    if (Features.SamplingMethod == AdSamplingMethod.SnapShot)
                    {
                        m_trigDelayPerChan /= m_channelCount;
                        m_trig1DelayPerChan /= m_channelCount;
                    }

                    // Buffer length in samples, e.g. 1024 per channel times 4 channels is 4096.
                    // GetData clamps requests to this length and wraps within it.
                    m_dataBufLen = m_samplesPerChan * m_channelCount;

                    LordaViaAi LordaViaBfdAi = (LordaViaAi)Module;
                    // The module allocates the buffer for this many samples and returns its
                    // address into m_dataPtr.
                    errorCode = LordaViaBfdAi.BfdAiPrepare(m_dataBufLen, out m_dataPtr);

                    // The state becomes Ready only on success, so a failed prepare leaves the
                    // control Idle and the next call retries the whole configuration.
                    m_ctlState = (errorCode != ErrorCode.Success) ? ControlState.Idle : ControlState.Ready;
                }
            }

            return (errorCode);
        }

        /// <summary>
        /// Implements buffered AI conversion.
        /// </summary>
        /// <returns>Indicates if the operation is succeed.</returns>
        public ErrorCode RunOnce()
        {
            // Never streams and runs synchronously; since async is false, StartBfdAi leaves the
            // state at Ready after the run.
            return (StartBfdAi(false, false));
        }

        /// <summary>
        /// Start the buffered AI operation.
        /// The function returns immediately, and when new found data is stored, this class will raise a DataReady event to notify the user.
        /// </summary>
        /// <returns>Indicates if the operation is succeed.</returns>
        public ErrorCode Start()
        {
            // Runs asynchronously. With Streaming set, StartBfdAi uses the module's continuous
            // run, otherwise a single background run; on success the state becomes Running.
            return (StartBfdAi(m_streaming, true));
        }

        /// <summary>
        /// Stop the buffered AI operation.
        /// </summary>
        /// <returns>Indicates if the operation is succeed.</returns>
        public ErrorCode Stop()
        {
            ErrorCode errorCode = ErrorCode.Success;

            // Returns Success and does nothing when Idle. Otherwise the state is set to Stopped
            // before the module call, so it reads Stopped even if BfdAiStop returns an error. The
            // buffer pointer is kept until Release.
            if (!IsStateIdle())
            {
                m_ctlState = ControlState.Stopped;
                LordaViaAi LordaViaBfdAi = (LordaViaAi)Module;
                errorCode = LordaViaBfdAi.BfdAiStop();
            }
            return (errorCode);
        }

        /// <summary>
        /// Release current operation resource.
        /// </summary>
        public void Release()
        {
            // The pointer and length are cleared before the module frees the buffer, so GetData
            // and BufferCapacity checks see no buffer afterwards. A second call while Idle does
            // nothing.
            if (!IsStateIdle())
            {
                m_ctlState = ControlState.Idle;
                m_dataPtr = IntPtr.Zero;
                m_dataBufLen = 0;
                LordaViaAi LordaViaBfdAi = (LordaViaAi)Module;
                LordaViaBfdAi.BfdAiRelease();
            }
        }

        /// <summary>
        /// Gets buffered data that this instance is caching.
        /// </summary>
        /// <param name="count">
        /// The count of data that will be retrieved.
        /// </param>
        /// <param name="rawData">
        /// Output parameter and returns buffered data.
        /// </param>
        /// <returns>Indicates if the operation is succeed.</returns>
        public unsafe ErrorCode GetData(int count, short[] rawData)
        {
            // Needs a prepared control (any state but Idle) and a device whose samples are 2 bytes
            // wide; the int[] overload handles 4-byte samples.
            if (IsStateIdle())
            {
                return (ErrorCode.ErrorFuncNotInited);
            }
            if (Features.DataSize != 2)
            {
                return (ErrorCode.ErrorFuncNotSpted);
            }
            // Requests larger than the buffer are cut to its length, and the array length is
            // checked only after that clamp.
            if (count > m_dataBufLen)
            {
                count = this.m_dataBufLen;
            }
            if (rawData.Length < count)
            {
                return (ErrorCode.ErrorBufferTooSmall);
            }

            int offset;
            // The DataReady status gives the offset, in samples, where unread data begins in the
            // buffer.
            Module.Event.GetStatus(EventId.EvtBufferedAiDataReady, out offset);
            // Samples from the offset to the buffer end are copied first, and any remainder wraps
            // to the start. E.g. length 4096, offset 4000, count 200: 96 samples from index 4000,
            // then 104 from index 0.
            int posHead = Math.Min(count, m_dataBufLen - offset);

            fixed (short* pAiData = &rawData[0])
            {
                // The byte count is samples times 2, matching the 2-byte sample check above.
                OsApi.CopyMemory(pAiData, (short*)(void*)m_dataPtr + offset, posHead * 2);
            }
            if (count > posHead)
            {
                fixed (short* pAiData = &rawData[posHead])
                {
                    OsApi.CopyMemory(pAiData, (short*)(void*)m_dataPtr, (count - posHead) * 2);
                }
            }

            // Marks the event as consumed so OnNativeEvents does not clear it again, and tells the
            // module how many samples were taken.
            m_dataReadyCleared = true;
            Module.Event.ClearFlag(EventId.EvtBufferedAiDataReady, count, 0);

            return (ErrorCode.Success);
        }

        /// <summary>
        /// Gets buffered data that this instance is caching.
        /// </summary>
        /// <param name="count">The count of data that will be retrieved.</param>
        /// <param name="rawData">Output parameter and returns buffered data.</param>
        /// <returns>Indicates if the operation is succeed.</returns>
        public unsafe ErrorCode GetData(int count, int[] rawData)
        {
            // Same steps as the short overload but for 4-byte samples, so offsets are in int
            // elements and byte counts are samples times 4.
            if (IsStateIdle())
            {
                return (ErrorCode.ErrorFuncNotInited);
            }
            if (Features.DataSize != 4)
            {
                return (ErrorCode.ErrorFuncNotSpted);
            }
            if (count > m_dataBufLen)
            {
                count = this.m_dataBufLen;
            }
            if (rawData.Length < count)
            {
                return (ErrorCode.ErrorBufferTooSmall);
            }

            int offset;
            Module.Event.GetStatus(EventId.EvtBufferedAiDataReady, out offset);
            // Same head and wrap split as the short overload, e.g. length 4096, offset 4000, count
            // 200 copies 96 then 104 samples.
            int posHead = Math.Min(count, m_dataBufLen - offset);

            fixed (int* pAiData = &rawData[0])
            {
                OsApi.CopyMemory(pAiData, (int*)(void*)m_dataPtr + offset, posHead * 4);
            }
            if (count > posHead)
            {
                fixed (int* pAiData = &rawData[posHead])
                {
                    OsApi.CopyMemory(pAiData, (int*)(void*)m_dataPtr, (count - posHead) * 4);
                }
            }

            // Marks the event as consumed and reports the number of samples taken, as in the short
            // overload.
            this.m_dataReadyCleared = true;
            Module.Event.ClearFlag(EventId.EvtBufferedAiDataReady, count, 0);

            return (ErrorCode.Success);
        }

        /// <summary>
        /// Gets the count of the special event happened.
        /// </summary>
        /// <param name="id">Specifies an event.</param>
        /// <param name="status">Specifies the count of the special kind of event happened.</param>
        /// <returns>Indicates if the operation is succeed.</returns>
        public ErrorCode GetEventStatus(EventId id, out int status)
        {
            // Any event's count is passed through unchanged except DataReady, and Success is
            // always returned.
            status = Module.Event.GetStatus(id);
            if (id == EventId.EvtBufferedAiDataReady)
            {
                // DataReady is rounded down to whole scans, e.g. 4098 samples with 4 channels
                // reports 4096, so callers only see complete sets of channels.
                status = (status / m_channelCount) * m_channelCount;
            }
            return (ErrorCode.Success);
        }

        #endregion

        #region Obsolete intra-methods.

        /// <summary>
        /// Kept for older callers. False runs the single acquisition synchronously and true runs it
        /// in the background; neither streams.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The method is obsolete.")]
        [Browsable(false)]
        public ErrorCode RunOnce(bool asynchronous)
        {
            return (StartBfdAi(false, asynchronous));
        }

        /// <summary>
        /// Always streams and runs asynchronously, whatever the Streaming property holds.
        /// </summary>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public ErrorCode Run()
        {
            return (StartBfdAi(true, true));
        }

        /// <summary>
        /// The offset argument is ignored; the read position always comes from the DataReady event
        /// status.
        /// </summary>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public ErrorCode GetData(int offset, int count, short[] rawData)
        {
            return GetData(count, rawData);
        }

        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public ErrorCode GetData(int offset, int count, int[] rawData)
        {
            return GetData(count, rawData);
        }

        /// <summary>
        /// Forwards to the double[] overload with the offset ignored, like the other legacy GetData
        /// forms.
        /// </summary>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public ErrorCode GetData(int offset, int count, double[] scaledData)
        {
            return GetData(count, scaledData);
        }

        #endregion

        #region Declaration of events
        /// <summary>
        /// Occurs when buffered AI raises a BufferedAiDataReady event.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> DataReady
        {
            // Each add also calls RegisterNativeEvent for the matching native event and each
            // remove calls UnregisterNativeEvent, pairing the native hook with the subscription.
            add
            {
                m_dataReady += value;
                RegisterNativeEvent(EventId.EvtBufferedAiDataReady, this.OnNativeEvents);
            }
            remove
            {
                m_dataReady -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAiDataReady, this.OnNativeEvents);
            }
        }
        /// <summary>
        /// Occurs when analog-to-digital conversion has been overrun.
        /// This event will happen when the time interval from the rising edge of a command clock pulse to the first sample clock pulse of current channel is longer than one sampling interval.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> Overrun
        {
            // Same add and remove pairing as DataReady, for the native overrun event.
            add
            {
                m_overrun += value;
                RegisterNativeEvent(EventId.EvtBufferedAiOverrun, this.OnNativeEvents);
            }
            remove
            {
                m_overrun -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAiOverrun, this.OnNativeEvents);
            }
        }

        /// <summary>
        /// Occurs when cache has been overflow.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> CacheOverflow
        {
            // Same pairing, for the native cache overflow event.
            add
            {
                m_cacheOverflow += value;
                RegisterNativeEvent(EventId.EvtBufferedAiCacheOverflow, this.OnNativeEvents);
            }
            remove
            {
                m_cacheOverflow -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAiCacheOverflow, this.OnNativeEvents);
            }
        }

        /// <summary>
        /// Occurs when buffered AI operation is stopped.
        /// </summary>
        [Category("Buffered AI Events")]
        public event EventHandler<BfdAiEventArgs> Stopped
        {
            // Same pairing, for the native stopped event.
            add
            {
                m_stopped += value;
                RegisterNativeEvent(EventId.EvtBufferedAiStopped, this.OnNativeEvents);
            }
            remove
            {
                m_stopped -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAiStopped, this.OnNativeEvents);
            }
        }

        #endregion

        #region Implementation of IConvertClock

        /// <summary>
        /// These explicit members back the ConvertClock helper: getters return the stored fields
        /// and setters store values locally until Prepare sends them.
        /// </summary>
        SignalDrop[] IConvertClock.getSptedSources()
        {
            return (Features.ConvertClockSources);
        }

        SignalDrop IConvertClock.getSource()
        {
            return ((SignalDrop)this.m_cnvtClkSrc);
        }

        void IConvertClock.setSource(SignalDrop value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }
            // Sources outside the device's list are rejected. A valid change drops the state to
            // Idle so the next Prepare sends it to the module.
            if (Array.IndexOf(Features.ConvertClockSources, value) == -1)
            {
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            }

            this.m_cnvtClkSrc = (int)value;
            this.m_ctlState = ControlState.Idle;
        }

        double IConvertClock.getRate()
        {
            return (this.m_cnvtClkRate);
        }

        /// <summary>
        /// The rate is not range-checked here; Prepare writes it and then reads back the value the
        /// module keeps.
        /// </summary>
        void IConvertClock.setRate(double value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            this.m_cnvtClkRate = value;
            m_ctlState = ControlState.Idle;
        }

        #endregion

        #region Implementation of IBurstScanClock

        /// <summary>
        /// Back the ScanClock helper with the same pattern: the source list comes from the device
        /// features, and each setter needs a non-running state.
        /// </summary>
        SignalDrop[] IScanClock.getSptedSources()
        {
            return (Features.ScanClockSources);
        }

        SignalDrop IScanClock.getSource()
        {
            return ((SignalDrop)this.m_scanClkSrc);
        }

        void IScanClock.setSource(SignalDrop value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }
            // Only sources listed by the device are accepted; anything else throws with the
            // unsupported-value code.
            if (Array.IndexOf(Features.ScanClockSources, value) == -1)
            {
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            }

            this.m_scanClkSrc = (int)value;
            m_ctlState = ControlState.Idle;
        }

        double IScanClock.getRate()
        {
            return (this.m_scanClkRate);
        }

        void IScanClock.setRate(double value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            this.m_scanClkRate = value;
            m_ctlState = ControlState.Idle;
        }

        int IScanClock.getScanCount()
        {
            return (this.m_scanCount);
        }

        /// <summary>
        /// The scan count is stored without a range check and reaches the module only through
        /// Prepare on devices with burst scan support.
        /// </summary>
        void IScanClock.setScanCount(int value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            this.m_scanCount = value;
            m_ctlState = ControlState.Idle;
        }

        #endregion

        #region Implementation of IScanChannel
        /// <summary>
        /// Valid starts are multiples of the start base below the maximum channel count, e.g.
        /// maximum 16 and base 4 gives 0, 4, 8 and 12.
        /// </summary>
        int[] IScanChannel.getSptedStarts()
        {
            int s = Features.ChannelStartBase;
            int[] l = new int[Features.ChannelCountMax / s];

            for (int i = 0; i < l.Length; i++)
            {
                l[i] = i * s;
            }

            return l;
        }

        int IScanChannel.getStart()
        {
            return m_channelStart;
        }

        /// <summary>
        /// Clamps into 0 to maximum minus 1, then rounds down to a multiple of the start base. With
        /// maximum 16 and base 4, 13 becomes 12, 20 becomes 15 and then 12, and -3 becomes 0.
        /// </summary>
        void IScanChannel.setStart(int value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }
            if (value < 0)
            {
                value = 0;
            }
            else
            {
                if (value >= Features.ChannelCountMax)
                {
                    value = Features.ChannelCountMax - 1;
                }

                int s = Features.ChannelStartBase;
                if (value % s != 0)
                {
                    value = (value / s) * s;
                }
            }

            m_channelStart = value;
            m_ctlState = ControlState.Idle;
        }

        /// <summary>
        /// Counts are whole multiples of the count base, from one base up to ChannelCount, e.g.
        /// ChannelCount 16 and base 2 gives 2, 4, 6 and so on up to 16.
        /// </summary>
        int[] IScanChannel.getSptedCounts()
        {
            int s = Features.ChannelCountBase;
            int[] l = new int[ChannelCount / s];

            for (int i = 0; i < l.Length; i++)
            {
                l[i] = (i + 1) * s;
            }

            return l;
        }

        int IScanChannel.getCount()
        {
            return m_channelCount;
        }

        void IScanChannel.setCount(int value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            // A value of 1 is kept as is. Otherwise values below the base become the base, values
            // above ChannelCount are capped, and the rest round up to the next multiple. With base
            // 4 and ChannelCount 16: 3 becomes 4, 6 becomes 8, 20 becomes 16.
            if (value != 1)
            {
                int s = Features.ChannelCountBase;

                if (value < s)
                {
                    value = s;
                }
                else
                {
                    if (value > ChannelCount)
                    {
                        value = ChannelCount;
                    }

                    if (value % s != 0)
                    {
                        value = ((value / s) + 1) * s;
                    }
                }
            }
            m_channelCount = value;
            m_ctlState = ControlState.Idle;
        }

        int IScanChannel.getSamples()
        {
            return m_samplesPerChan;
        }

        /// <summary>
        /// Samples per channel set the buffer depth; Prepare allocates this times the channel
        /// count, and no range check is made here.
        /// </summary>
        void IScanChannel.setSamples(int value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            m_samplesPerChan = value;
            m_ctlState = ControlState.Idle;
        }

        int IScanChannel.getInterval()
        {
            return m_sectionPerChan;
        }

        /// <summary>
        /// The interval is the per-channel section size, which Prepare multiplies by the channel
        /// count before writing it.
        /// </summary>
        void IScanChannel.setInterval(int value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            m_sectionPerChan = value;
            m_ctlState = ControlState.Idle;
        }
        #endregion

        #region Implement of ITrigger

        /// <summary>
        /// Both trigger lists come from the device features, one per tag, so each trigger validates
        /// against its own sources.
        /// </summary>
        SignalDrop[] ITrigger.getSptedSources(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return (Features.TriggerSources);
                default: return (Features.Trigger1Sources);
            }
        }

        SignalDrop ITrigger.getSource(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return ((SignalDrop)(m_trigSrc));
                default: return ((SignalDrop)(m_trig1Src));
            }
        }

        void ITrigger.setSource(int tag, SignalDrop value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }
            // Validation goes through the interface's own getter, so it uses the same tag mapping
            // as the switch below.
            if (Array.IndexOf(((ITrigger)this).getSptedSources(tag), value) == -1)
            {
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            }

            switch (tag)
            {
                case tagTrigger0: m_trigSrc = (int)value; break;
                default: m_trig1Src = (int)value; break;
            }
            m_ctlState = ControlState.Idle;
        }

        ActiveSignal ITrigger.getEdge(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return ((ActiveSignal)(m_trigEdge));
                default: return ((ActiveSignal)(m_trig1Edge));
            }
        }

        /// <summary>
        /// Edge and level are stored without checking against any supported list, unlike source and
        /// action.
        /// </summary>
        void ITrigger.setEdge(int tag, ActiveSignal value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            switch (tag)
            {
                case tagTrigger0: m_trigEdge = (int)value; break;
                default: m_trig1Edge = (int)value; break;
            }
            m_ctlState = ControlState.Idle;
        }

        double ITrigger.getLevel(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return (m_trigLevel);
                default: return (m_trig1Level);
            }
        }

        void ITrigger.setLevel(int tag, double value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            switch (tag)
            {
                case tagTrigger0: m_trigLevel = value; break;
                default: m_trig1Level = value; break;
            }
            m_ctlState = ControlState.Idle;
        }

        TriggerAction[] ITrigger.getSptedActions(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return (Features.TriggerActions);
                default: return (Features.Trigger1Actions);
            }
        }

        TriggerAction ITrigger.getAction(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return ((TriggerAction)m_trigAction);
                default: return ((TriggerAction)m_trig1Action);
            }
        }

        void ITrigger.setAction(int tag, TriggerAction value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }
            // Only actions the device lists for this trigger are accepted.
            if (Array.IndexOf(((ITrigger)this).getSptedActions(tag), value) == -1)
            {
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            }

            switch (tag)
            {
                case tagTrigger0: m_trigAction = (int)value; break;
                default: m_trig1Action = (int)value; break;
            }
            m_ctlState = ControlState.Idle;
        }

        int ITrigger.getDelayCount(int tag)
        {
            switch (tag)
            {
                case tagTrigger0: return (m_trigDelayPerChan);
                default: return (this.m_trig1DelayPerChan);
            }
        }

        /// <summary>
        /// Stored per channel; Prepare turns it into a total across channels when the device
        /// samples in snapshot mode.
        /// </summary>
        void ITrigger.setDelayCount(int tag, int value)
        {
            if (IsStateRunning())
            {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            switch (tag)
            {
                case tagTrigger0: m_trigDelayPerChan = value; break;
                default: m_trig1DelayPerChan = value; break;
            }
            m_ctlState = ControlState.Idle;
        }

        #endregion

        #region Intra-Methods

        /// <summary>
        /// Only write-capable access modes are offered for this control.
        /// </summary>
        protected override AccessMode[] SptedModes()
        {
            return (new AccessMode[] { AccessMode.ModeWrite, AccessMode.ModeWriteWithReset });
        }

        /// <summary>
        /// A module qualifies only when the base checks pass and it reports at least one convert
        /// clock source, judged by that property's length.
        /// </summary>
        protected override bool IsSuitable(LordaViaModule module)
        {
            return (base.IsSuitable(module) && module.Property.GetLength(PropertyId.CFG_FeatureConvertClockSources) != 0);
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <returns>
        /// Whether the control is initialized successfully or not.
        /// </returns>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return (false);
            }

            // Initialization fails on devices without buffered AI, so none of the settings below
            // are read.
            if (!Features.BufferedAiSupported)
            {
                return (false);
            }

            Module.Property.Get(PropertyId.CFG_ScanChannelStart, out m_channelStart);
            Module.Property.Get(PropertyId.CFG_ScanChannelCount, out m_channelCount);
            // The module holds the section size as a total; it becomes per channel when the
            // channel count is nonzero, e.g. 2048 over 4 channels gives 512.
            Module.Property.Get(PropertyId.CFG_SectionDataCount, out m_sectionPerChan);
            if (m_channelCount != 0)
            {
                m_sectionPerChan /= m_channelCount;
            }

            // The default buffer holds two sections per channel, falling back to 1024 samples when
            // the section size is zero.
            m_samplesPerChan = m_sectionPerChan * 2;
            if (m_samplesPerChan == 0)
            {
                m_samplesPerChan = 1024;
            }

            Module.Property.Get(PropertyId.CFG_ConvertClockSource, out m_cnvtClkSrc);
            Module.Property.Get(PropertyId.CFG_ConvertClockRatePerChannel, out m_cnvtClkRate);

            if (Features.BurstScanSupported)
            {
                Module.Property.Get(PropertyId.CFG_ScanClockSource, out m_scanClkSrc);
                Module.Property.Get(PropertyId.CFG_ScanClockRate, out m_scanClkRate);
                Module.Property.Get(PropertyId.CFG_ScanCount, out m_scanCount);
            }

            if (Features.TriggerSupported)
            {
                Module.Property.Get(PropertyId.CFG_TriggerSource, out m_trigSrc);
                Module.Property.Get(PropertyId.CFG_TriggerSourceEdge, out m_trigEdge);
                Module.Property.Get(PropertyId.CFG_TriggerSourceLevel, out m_trigLevel);
                Module.Property.Get(PropertyId.CFG_TriggerAction, out m_trigAction);
                Module.Property.Get(PropertyId.CFG_TriggerDelayCount, out m_trigDelayPerChan);

                // Snapshot delay totals are turned into per-channel values, guarded against a zero
                // channel count.
                if (m_channelCount != 0 && Features.SamplingMethod == AdSamplingMethod.SnapShot)
                {
                    m_trigDelayPerChan /= m_channelCount;
                }
            }

            if (Features.TriggerSupported)
            {
                // The second trigger's settings are read the same way, and the same snapshot
                // scaling is applied to its delay.
                Module.Property.Get(PropertyId.CFG_TriggerSource1, out m_trig1Src);
                Module.Property.Get(PropertyId.CFG_TriggerSourceEdge1, out m_trig1Edge);
                Module.Property.Get(PropertyId.CFG_TriggerSourceLevel1, out m_trig1Level);
                Module.Property.Get(PropertyId.CFG_TriggerAction1, out m_trig1Action);
                Module.Property.Get(PropertyId.CFG_TriggerDelayCount1, out m_trig1DelayPerChan);

                if (m_channelCount != 0 && Features.SamplingMethod == AdSamplingMethod.SnapShot)
                {
                    m_trig1DelayPerChan /= m_channelCount;
                }
            }

            // Events that already have subscribers are hooked to the native side now, one
            // registration per event however many handlers it has.
            if (m_cacheOverflow != null)
            {
                RegisterNativeEvent(EventId.EvtBufferedAiCacheOverflow, this.OnNativeEvents);
            }
            if (m_overrun != null)
            {
                RegisterNativeEvent(EventId.EvtBufferedAiOverrun, this.OnNativeEvents);
            }
            if (m_stopped != null)
            {
                RegisterNativeEvent(EventId.EvtBufferedAiStopped, this.OnNativeEvents);
            }
            if (m_dataReady != null)
            {
                RegisterNativeEvent(EventId.EvtBufferedAiDataReady, this.OnNativeEvents);
            }

            return (true);
        }

        /// <summary>
        /// Deinitializes the control.
        /// </summary>
        protected override void DeinitializeControl()
        {
            // Unhooks once per event that has subscribers, mirroring InitializeControl, before the
            // buffer is released.
            if (m_dataReady != null)
            {
                UnregisterNativeEvent(EventId.EvtBufferedAiDataReady, this.OnNativeEvents);
            }
            if (m_overrun != null)
            {
                UnregisterNativeEvent(EventId.EvtBufferedAiOverrun, this.OnNativeEvents);
            }
            if (m_cacheOverflow != null)
            {
                UnregisterNativeEvent(EventId.EvtBufferedAiCacheOverflow, this.OnNativeEvents);
            }
            if (m_stopped != null)
            {
                UnregisterNativeEvent(EventId.EvtBufferedAiStopped, this.OnNativeEvents);
            }

            // Frees the module buffer and returns the state to Idle if anything was prepared.
            Release();

            // The helpers are dropped so the property getters build new ones against the next
            // device's features.
            m_cnvtClock = null;
            m_scanClock = null;
            m_trigger = null;
            m_trigger1 = null;
            m_scanChannel = null;

            base.DeinitializeControl();
        }

        /// <summary>
        /// Serializes the control.
        /// </summary>
        /// <param name="info">
        /// Holds the information which is needed by serialization.
        /// </param>
        /// <param name="context">
        /// Describes the source and destination of a given serialized stream,
        /// and provides an additional caller-defined context.
        /// </param>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing beyond the base data is stored when the control is uninitialized or the
            // device is opened read-only.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            info.AddValue("samplesPerChan", m_samplesPerChan);
            info.AddValue("sectionPerChan", m_sectionPerChan);
            info.AddValue("channelStart", m_channelStart);
            info.AddValue("channelCount", m_channelCount);

            info.AddValue("streaming", m_streaming);

            info.AddValue("cnvtClkSrc", m_cnvtClkSrc);
            info.AddValue("cnvtClkRate", m_cnvtClkRate);

            // Feature-dependent groups are written only when supported; DeserializeControl reads
            // them under the same checks, so both sides must see the same features.
            if (Features.BurstScanSupported)
            {
                info.AddValue("scanClkSrc", m_scanClkSrc);
                info.AddValue("scanClkRate", m_scanClkRate);
                info.AddValue("scanCount", m_scanCount);
            }

            if (Features.TriggerSupported)
            {
                info.AddValue("trigSrc", m_trigSrc);
                info.AddValue("trigEdge", m_trigEdge);
                info.AddValue("trigLevel", m_trigLevel);
                info.AddValue("trigAction", m_trigAction);
                info.AddValue("trigDelayPerChan", m_trigDelayPerChan);
            }
            if (Features.Trigger1Supported)
            {
                info.AddValue("trig1Src", m_trig1Src);
                info.AddValue("trig1Edge", m_trig1Edge);
                info.AddValue("trig1Level", m_trig1Level);
                info.AddValue("trig1Action", m_trig1Action);
                info.AddValue("trig1DelayPerChan", m_trig1DelayPerChan);
            }
        }

        /// <summary>
        /// Deserializes the control.
        /// </summary>
        /// <param name="info">
        /// Holds the information which is needed by deserialization.
        /// </param>
        /// <param name="context">
        /// Describes the source and destination of a given serialized stream,
        /// and provides an additional caller-defined context.
        /// </param>
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Values go straight into the fields, without the clamping the interface setters apply
            // and without changing the state.
            this.m_samplesPerChan = info.GetInt32("samplesPerChan");
            this.m_sectionPerChan = info.GetInt32("sectionPerChan");
            this.m_channelStart = info.GetInt32("channelStart");
            this.m_channelCount = info.GetInt32("channelCount");

            // Streaming may be absent from a stream; the SerializationException from the lookup is
            // swallowed and the current value kept.
            try
            {
                this.m_streaming = info.GetBoolean("streaming");
            }
            catch (SerializationException) { }

            this.m_cnvtClkSrc = info.GetInt32("cnvtClkSrc");
            this.m_cnvtClkRate = info.GetDouble("cnvtClkRate");

            if (Features.BurstScanSupported)
            {
                this.m_scanClkSrc = info.GetInt32("scanClkSrc");
                this.m_scanClkRate = info.GetDouble("scanClkRate");
                this.m_scanCount = info.GetInt32("scanCount");
            }

            if (Features.TriggerSupported)
            {
                this.m_trigSrc = info.GetInt32("trigSrc");
                this.m_trigEdge = info.GetInt32("trigEdge");
                this.m_trigLevel = info.GetDouble("trigLevel");
                this.m_trigAction = info.GetInt32("trigAction");
                this.m_trigDelayPerChan = info.GetInt32("trigDelayPerChan");
            }
            if (Features.Trigger1Supported)
            {
                // If any of the second trigger's values is missing, the lookup stops at that key
                // and the values read before it are kept.
                try
                {
                    this.m_trig1Src = info.GetInt32("trig1Src");
                    this.m_trig1Edge = info.GetInt32("trig1Edge");
                    this.m_trig1Level = info.GetDouble("trig1Level");
                    this.m_trig1Action = info.GetInt32("trig1Action");
                    this.m_trig1DelayPerChan = info.GetInt32("trig1DelayPerChan");
                }
                catch (SerializationException) { }
            }
        }

        #endregion

        #region Privates

        protected ErrorCode StartBfdAi(bool streaming, bool async)
        {
            // Prepare does nothing when already Ready, so a repeated start reuses the buffer, and
            // it returns busy when already running.
            ErrorCode ret = Prepare();
            if (ret != ErrorCode.Success)
            {
                return (ret);
            }

            LordaViaAi LordaViaBfdAi = (LordaViaAi)Module;

            if (streaming)
            {
                // Streaming always runs asynchronously through the module's continuous run,
                // overriding the async argument.
                async = true;
                ret = LordaViaBfdAi.BfdAiRun();
            }
            else
            {
                ret = LordaViaBfdAi.BfdAiRunOnce(async);
            }

            // A synchronous run leaves the state at Ready from Prepare; only a successful
            // asynchronous start marks the control Running.
            if ((ret == ErrorCode.Success) && async)
            {
                m_ctlState = ControlState.Running;
            }

            return (ret);
        }

        private void OnNativeEvents(EventId id)
        {
            // Events that arrive while Idle, before Prepare or after Release, are ignored.
            if (IsStateIdle())
            {
                return;
            }

            int dataCount, loopCount;

            switch (id)
            {
                case EventId.EvtBufferedAiDataReady:
                    // Reset before the handler runs; GetData sets it, so afterwards it shows
                    // whether the handler read any data.
                    m_dataReadyCleared = false;
                    // The status call returns the data count and fills loopCount through its out
                    // argument.
                    dataCount = Module.Event.GetStatus(id, out loopCount);
                    // Rounded down to whole scans, e.g. 1030 samples over 4 channels gives 1028.
                    // If less than one scan is ready, no handler is called.
                    dataCount = (dataCount / m_channelCount) * m_channelCount;
                    if (dataCount > 0)
                    {
                        EventHandler<BfdAiEventArgs> temp = m_dataReady;
                        if (temp != null)
                        {
                            temp(this, new BfdAiEventArgs(loopCount, dataCount));
                        }
                    }
                    if (!m_dataReadyCleared)    // If the DataReady event handler doesn't call GetData method when it returns, we must clear.
                    {
                        // A zero count is passed here, whereas GetData passes the number of
                        // samples it read.
                        Module.Event.ClearFlag(id, 0, 0);
                    }
                    break;

                case EventId.EvtBufferedAiOverrun:
                    dataCount = Module.Event.GetStatus(id, out loopCount);
                    EventHandler<BfdAiEventArgs> evtOverrun = m_overrun;
                    if (evtOverrun != null)
                    {
                        evtOverrun(this, new BfdAiEventArgs(loopCount, dataCount));
                        // The overrun flag is cleared only when a handler is attached.
                        Module.Event.ClearFlag(id, 0, 0);
                    }
                    break;

                case EventId.EvtBufferedAiStopped:
                    // The counts come from the DataReady status, so the handler receives the data
                    // and loop counts of the buffer rather than of the stop event.
                    dataCount = Module.Event.GetStatus(EventId.EvtBufferedAiDataReady, out loopCount);
                    EventHandler<BfdAiEventArgs> evtStopped = m_stopped;
                    if (evtStopped != null)
                    {
                        evtStopped(this, new BfdAiEventArgs(loopCount, dataCount));
                    }
                    break;

                case EventId.EvtBufferedAiCacheOverflow:
                    EventHandler<BfdAiEventArgs> evtCacheOverflow = m_cacheOverflow;
                    if (evtCacheOverflow != null)
                    {
                        // Cache overflow carries no counts, only the empty arguments, and its flag
                        // is cleared only when a handler is attached.
                        evtCacheOverflow(this, BfdAiEventArgs.Empty);
                        Module.Event.ClearFlag(id, 0, 0);
                    }
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Backing events for the public events; whether each is null decides which native events
        /// InitializeControl and DeinitializeControl hook and unhook.
        /// </summary>
        protected event EventHandler<BfdAiEventArgs> m_dataReady;
        protected event EventHandler<BfdAiEventArgs> m_overrun;
        protected event EventHandler<BfdAiEventArgs> m_cacheOverflow;
        protected event EventHandler<BfdAiEventArgs> m_stopped;

        /// <summary>
        /// Length in samples of the buffer from the last Prepare, zero after Release; GetData
        /// clamps and wraps against it.
        /// </summary>
        private int m_dataBufLen;

        private bool m_streaming;
        /// <summary>
        /// Set by GetData and reset for every DataReady event in OnNativeEvents.
        /// </summary>
        private bool m_dataReadyCleared;
        /// <summary>
        /// Per-channel values; Prepare turns them into totals for the module.
        /// </summary>
        private int m_sectionPerChan;
        private int m_samplesPerChan;
        private int m_channelStart, m_channelCount;
        private IntPtr m_dataPtr = IntPtr.Zero;

        private ScanChannel m_scanChannel;

        /// <summary>
        /// The clock sources are stored as ints and cast to SignalDrop in the getters.
        /// </summary>
        private int m_cnvtClkSrc;
        private double m_cnvtClkRate;
        private ConvertClock m_cnvtClock;

        private int m_scanClkSrc;
        private double m_scanClkRate;
        private int m_scanCount;
        private ScanClock m_scanClock;

        /// <summary>
        /// Trigger sources, edges and actions are stored as ints and cast to their enums in the
        /// getters; delay counts are kept per channel.
        /// </summary>
        private int m_trigSrc;
        private int m_trigEdge;
        private double m_trigLevel;
        private int m_trigAction;
        private int m_trigDelayPerChan;
        private Trigger m_trigger;

        private int m_trig1Src;
        private int m_trig1Edge;
        private double m_trig1Level;
        private int m_trig1Action;
        private int m_trig1DelayPerChan;
        private Trigger m_trigger1;

        #endregion
    }
}
