/*
 * Drives a device module's buffered analog output. Scan range, sample counts, conversion clock and
 * two trigger setups are held in fields. They are edited through explicit IScanChannel,
 * IConvertClock and ITrigger members that the lazily created ScanChannel, ConvertClock, Trigger
 * and Trigger1 objects call, and each of those setters drops the control back to Idle. From Idle,
 * Prepare writes the fields to module properties, reads back what the module kept and allocates a
 * native buffer of samples per channel times channel count. SetData fills that buffer as a ring,
 * and RunOnce or Start begin output. Native driver events come back through OnNativeEvents, which
 * raises the five public events.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Automation.LordaVia
{
    [
    ToolboxBitmap(typeof(BufferedAoCtrl), "Icon.BufferedAoCtrl.bmp"),
    Designer("Automation.LordaVia.Design.BufferedAoDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0"),
    DesignTimeVisible(true),
    ToolboxItem(true),
    DefaultProperty("SelectedDevice"),
    DefaultEvent("DataTransmitted")
    ]
    public partial class BufferedAoCtrl : AoCtrlBase, IScanChannel, IConvertClock, ITrigger
    {
        //The last allocated memory capacity for conversion.
        private int m_dataBufLen;
        //The memory pointer for buffered data.
        private IntPtr m_dataPtr = IntPtr.Zero;

        //m_dataTransedCleared is only effective in DataTransmitted event response function.
        //true :  Ctrl do not clear the flags of all data transmitted.
        //false: Ctrl clear the flags of data transmitted.
        private bool m_dataTransedCleared;

        //streaming flags
        private bool m_streaming;

        /// <summary>
        /// Section length per channel. Prepare sends it multiplied by the channel count, and
        /// InitializeControl divides the module's total by the channel count; for example, a total
        /// of 2048 over 4 channels gives 512.
        /// </summary>
        private int m_sectionPerChan;
        /// <summary>
        /// Samples per channel. The native buffer holds this many samples for every scanned
        /// channel. InitializeControl defaults it to twice the section length, or to 1024 when that
        /// is zero.
        /// </summary>
        private int m_samplesPerChan;
        //scan channel settings
        private int m_channelStart;
        /// <summary>
        /// Number of scanned channels. Several conversions divide or multiply by it: buffer length,
        /// trigger delay under item sampling, and the sample count reported by DataTransmitted.
        /// </summary>
        private int m_channelCount;
        /// <summary>
        /// Created on first read of ScanChannel, and set back to null in DeinitializeControl so the
        /// next module gets a fresh one.
        /// </summary>
        private ScanChannel m_scanChannel;

        //conversion clock settings
        private int m_cnvtClkSrc;
        /// <summary>
        /// Conversion rate per channel as last read back from the module in Prepare or
        /// InitializeControl; setRate stores it unchecked.
        /// </summary>
        private double m_cnvtClkRate;
        private ConvertClock m_cnvtClock;

        //trigger action settings
        private int m_trigSrc;
        private int m_trigEdge;
        private double m_trigLevel;
        private int m_trigAction;
        /// <summary>
        /// Trigger delay kept per channel. Under item sampling the module property holds the total
        /// instead, so Prepare multiplies by the channel count and the read-backs divide: 10 per
        /// channel on 4 channels is sent as 40.
        /// </summary>
        private int m_trigDelayPerChan;
        /// <summary>
        /// Wrapper created with tagTrigger0, so its calls into ITrigger read and write the first
        /// set of trigger fields.
        /// </summary>
        private Trigger m_trigger;

        //trigger1 action settings
        private int m_trig1Src;
        private int m_trig1Edge;
        private double m_trig1Level;
        private int m_trig1Action;
        /// <summary>
        /// Same per-channel delay rule as m_trigDelayPerChan, for the second trigger.
        /// </summary>
        private int m_trig1DelayPerChan;
        private Trigger m_trigger1;

        /// <summary>
        /// Tag passed to ITrigger members to pick a field set. Those members test only for
        /// tagTrigger0, so any other tag selects the trigger1 fields.
        /// </summary>
        private const int tagTrigger0 = 0;
        private const int tagTrigger1 = 1;

        /// <summary>
        /// Initializes a new instance of the BufferedAoCtrl class.
        /// </summary>
        public BufferedAoCtrl() { }

        /// <summary>
        /// Initializes a new instance of the BufferedAoCtrl class with specified IContainer object.
        /// </summary>
        public BufferedAoCtrl(IContainer container) : base(container) { }

        /// <summary> buffer can be used to return a pointer for getting buffer data.
        /// Get buffer data pointer.
        /// </summary>
        [Browsable(false)]
        public IntPtr Buffer { get { return m_dataPtr; } }

        /// <summary> BufferCapacity can be used to return the capacity for allocated buffered data.
        /// Get buffer data pointer's capacity.
        /// </summary>
        [Browsable(false)]
        public int BufferCapacity { get { return m_samplesPerChan * m_channelCount; } }

        /// <summary> State can be used to return the ControlState of the control.
        /// Get control state.
        /// </summary>
        [Browsable(false)]
        public ControlState State
        {
            // The result of IsStateRunning is discarded. It is called first so that anything it
            // does to m_ctlState happens before the value is returned.
            get
            {
                IsStateRunning();
                return m_ctlState;
            }
        }

        /// <summary>
        /// Streaming or not.
        /// </summary>
        [Description("Streaming or not.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Streaming
        {
            set
            {
                // Throws instead of returning an error code. Unlike the interface setters it
                // leaves the state alone, because the flag is read only when Start runs and is not
                // sent by Prepare.
                if (IsStateRunning())
                    throw new Exception(
                        ErrorCode.ErrorFuncBusy.ToString());
                m_streaming = value;
            }

            get { return m_streaming; }
        }

        /// <summary>
        /// Scan channel settings.
        /// </summary>
        [Description("Scan channel settings.")]
        public ScanChannel ScanChannel
        {
            get
            {
                // Returns null when the module does not support buffered output, so callers must
                // check before use.
                if (Features.BufferedAoSupported && m_scanChannel == null)
                    m_scanChannel = new ScanChannel(this);
                return m_scanChannel;
            }
        }

        /// <summary>
        /// Convert clock settings.
        /// </summary>
        [Description("Convert clock settings.")]
        public ConvertClock ConvertClock
        {
            get
            {
                if (Features.BufferedAoSupported && m_cnvtClock == null)
                    m_cnvtClock = new ConvertClock(this);
                return m_cnvtClock;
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
                // Null when the module reports no trigger support.
                if (Features.TriggerSupported && m_trigger == null)
                    m_trigger = new Trigger(this, tagTrigger0);
                return m_trigger;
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
                // Depends on Trigger1Supported, separate from the first trigger's flag.
                if (Features.Trigger1Supported && m_trigger1 == null)
                    m_trigger1 = new Trigger(this, tagTrigger1);
                return m_trigger1;
            }
        }

        /// <summary>
        /// Prepare for asynchronous buffered analog output operation.
        /// The <see cref="SetData(int, short[])"/> method calls it when the control is idle.
        /// </summary>
        public ErrorCode Prepare()
        {
            ErrorCode ret;
            // Running refuses with ErrorFuncBusy. Ready returns Success without touching the
            // module, so a prepared buffer is reused until a setter or Release moves the state
            // back to Idle.
            if (IsStateRunning())
                ret = ErrorCode.ErrorFuncBusy;
            else if (IsStateReady())
                ret = ErrorCode.Success;
            else
            {
                //Set properties
                Module.Property.Set(PropertyId.CFG_SectionDataCount, m_sectionPerChan * m_channelCount);
                // The section size just above went out as a total over all channels, for example
                // 512 × 4 = 2048. The channel range, clock and triggers follow.
                Module.Property.Set(PropertyId.CFG_ScanChannelStart, m_channelStart);
                Module.Property.Set(PropertyId.CFG_ScanChannelCount, m_channelCount);

                Module.Property.Set(PropertyId.CFG_ConvertClockSource, m_cnvtClkSrc);
                Module.Property.Set(PropertyId.CFG_ConvertClockRatePerChannel, m_cnvtClkRate);

                if (Features.TriggerSupported)
                {
                    Module.Property.Set(PropertyId.CFG_TriggerSource, m_trigSrc);
                    Module.Property.Set(PropertyId.CFG_TriggerSourceEdge, m_trigEdge);
                    Module.Property.Set(PropertyId.CFG_TriggerSourceLevel, m_trigLevel);
                    Module.Property.Set(PropertyId.CFG_TriggerAction, m_trigAction);

                    // Item sampling counts the delay over all channels, so the per-channel value
                    // is scaled by the channel count; otherwise it is sent as is.
                    if (Features.SamplingMethod == SamplingMethod.ItemSampling)
                        Module.Property.Set(PropertyId.CFG_TriggerDelayCount, m_trigDelayPerChan * m_channelCount);
                    else
                        Module.Property.Set(PropertyId.CFG_TriggerDelayCount, m_trigDelayPerChan);
                }

                if (Features.Trigger1Supported)
                {
                    Module.Property.Set(PropertyId.CFG_TriggerSource1, m_trig1Src);
                    Module.Property.Set(PropertyId.CFG_TriggerSourceEdge1, m_trig1Edge);
                    Module.Property.Set(PropertyId.CFG_TriggerSourceLevel1, m_trig1Level);
                    Module.Property.Set(PropertyId.CFG_TriggerAction1, m_trig1Action);

                    if (Features.SamplingMethod == SamplingMethod.ItemSampling)
                        Module.Property.Set(PropertyId.CFG_TriggerDelayCount1, m_trig1DelayPerChan * m_channelCount);
                    else
                        Module.Property.Set(PropertyId.CFG_TriggerDelayCount1, m_trig1DelayPerChan);
                }

                //Read properties
                Module.Property.Get(PropertyId.CFG_ScanChannelStart, out m_channelStart);
                // Reading back after every Set makes the fields, and so BufferCapacity and the
                // buffer size below, reflect any value the module changed while accepting it.
                Module.Property.Get(PropertyId.CFG_ScanChannelCount, out m_channelCount);
                Module.Property.Get(PropertyId.CFG_ConvertClockRatePerChannel, out m_cnvtClkRate);
                Module.Property.Get(PropertyId.CFG_TriggerSourceLevel, out m_trigLevel);
                Module.Property.Get(PropertyId.CFG_TriggerDelayCount, out m_trigDelayPerChan);
                Module.Property.Get(PropertyId.CFG_TriggerSourceLevel1, out m_trig1Level);
                Module.Property.Get(PropertyId.CFG_TriggerDelayCount1, out m_trig1DelayPerChan);

                // Converts the read-back total delay to per channel with integer division, so 42
                // on 4 channels becomes 10.
                if (Features.SamplingMethod == SamplingMethod.ItemSampling)
                {
                    m_trigDelayPerChan /= m_channelCount;
                    m_trig1DelayPerChan /= m_channelCount;
                }

                // Length in samples, not bytes: 1024 samples per channel on 4 channels gives 4096.
                // SetData clamps every write to this value.
                m_dataBufLen = m_samplesPerChan * m_channelCount;

                ret = ((LordaViaAo)Module).BfdAoPrepare(m_dataBufLen, out m_dataPtr);

                // State becomes Ready only when the native buffer was allocated. On failure it
                // stays Idle, so the next SetData or Prepare tries the whole setup again.
                m_ctlState = (ret == ErrorCode.Success) ? ControlState.Ready : ControlState.Idle;
            }
            return ret;
        }

        /// <summary>
        /// Synchronous buffered analog output once, means after 
        /// <see cref="Release()"/> or <see cref="Initialize(LordaViaModule)"/> method
        /// called, it has only one buffered analog output operation.
        /// </summary>
        public ErrorCode RunOnce()
        {
            // Synchronous one-shot run. StartBfdAo needs a prepared control, and because async is
            // false the state is not moved to Running.
            return StartBfdAo(false, false);
        }

        /// <summary>
        /// Asynchronous ongoing buffered analog output until you call <see cref="Stop(int)"/> method to stop it 
        /// or fatal error happened. Belongs to overlapped I/O.
        /// </summary>
        public ErrorCode Start()
        {
            // With Streaming set this runs continuously through BfdAoRun; otherwise it is a
            // one-shot run in the background. Either way a successful start sets the state to
            // Running.
            return StartBfdAo(m_streaming, true);
        }

        /// <summary>
        /// Stop the output operation. When you set parameter action with ActionDiscard, stop the ongoing process 
        /// immediately; when you set parameter action with ActionFinish, the last outputting task will be finished, 
        /// but the new trigger signal is ignored.
        /// </summary>
        /// <param name="action">Specify how the stopping action is conducted.</param>
        public ErrorCode Stop(int action)
        {
            ErrorCode ret = ErrorCode.Success;
            // Success with no native call when idle. The state is not changed here; a Stopped
            // event or Release is what moves it on.
            if (!IsStateIdle())
            {

                ret = ((LordaViaAo)Module).BfdAoStop(action);
            }
            return ret;
        }

        /// <summary>
        /// Release all banked objects of the instance.
        /// </summary>
        public void Release()
        {
            // The fields are reset before the native release, so Buffer reports IntPtr.Zero and
            // the next SetData prepares again. Calling it while idle does nothing.
            if (!IsStateIdle())
            {
                m_ctlState = ControlState.Idle;
                m_dataPtr = IntPtr.Zero;
                m_dataBufLen = 0;
                ((LordaViaAo)Module).BfdAoRelease();
            }
        }

        /// <summary>
        /// Set the buffered analog output data to the BufferedAoCtrl.
        /// </summary>
        /// <param name="count">Number of data to write.</param>
        /// <param name="rawData">The after user calibrate 16-bits unsigned integer Codes.</param>
        /// <returns>Running result. <see cref="ErrorCode"/>ErrorCode.Success means no error.</returns>
        public unsafe ErrorCode SetData(int count, short[] rawData)
        {
            ErrorCode ret;
            // The first SetData after a setting change prepares the module and allocates the
            // buffer. In Ready or Running the existing buffer is written.
            if (IsStateIdle())
            {
                ret = Prepare();
                if (ret != ErrorCode.Success)
                    return ret;
            }

            // This overload writes 2-byte samples, and the int[] overload handles modules whose
            // sample size is 4.
            if (Features.DataSize != 2)
                return ErrorCode.ErrorFuncNotSpted;

            // Clamps the count to the buffer: a request for 5000 samples into a 4096-sample buffer
            // writes 4096.
            if (count > m_dataBufLen)
                count = m_dataBufLen;

            // Checked after clamping, so only the clamped number of elements must be present in
            // rawData.
            if (rawData.Length < count)
                return ErrorCode.ErrorBufferTooSmall;

            int offset;
            // The DataTransmitted status gives the buffer index where the next samples belong. The
            // return value is ignored.
            Module.Event.GetStatus(EventId.EvtBufferedAoDataTransmitted, out offset);

            // Ring write. Samples go from offset up to the buffer end first, and the remainder
            // wraps to the start. With a buffer of 4096, offset 3000 and count 2000, the first
            // part is 1096 and 904 samples wrap to index 0.
            int cntFirst = Math.Min(count, m_dataBufLen - offset);

            fixed (short* pData = &rawData[0])
            {
                // Pointer arithmetic is in shorts to reach the offset; the byte count is samples ×
                // 2.
                OsApi.CopyMemory((void*)(((short*)(void*)m_dataPtr) + offset), (void*)pData, cntFirst * 2);
            }

            if (count > cntFirst)
            {
                // The wrapped part starts at element cntFirst of the caller's array and lands at
                // buffer index 0.
                fixed (short* pData = &rawData[cntFirst])
                {
                    OsApi.CopyMemory((void*)m_dataPtr, (void*)pData, (count - cntFirst) * 2);
                }
            }

            // Tells OnNativeEvents that the flag was already cleared, in case SetData is called
            // from inside a DataTransmitted handler, so it is not cleared a second time.
            m_dataTransedCleared = true;
            // Clearing the flag with the written count passes the number of new samples to the
            // module.
            Module.Event.ClearFlag(EventId.EvtBufferedAoDataTransmitted, count, 0);
            return ErrorCode.Success;
        }

        /// <summary>
        /// Set the buffered analog output data to the BufferedAoCtrl.
        /// </summary>
        /// <param name="count">Number of data to write.</param>
        /// <param name="rawData">The after user calibrate 32-bits unsigned integer Codes.</param>
        /// <returns>Running result. <see cref="ErrorCode"/>ErrorCode.Success means no error.</returns>
        public unsafe ErrorCode SetData(int count, int[] rawData)
        {
            // Same flow as the short[] overload, for modules with 4-byte samples.
            ErrorCode ret;
            if (IsStateIdle())
            {
                ret = Prepare();
                if (ret != ErrorCode.Success)
                    return ret;
            }

            // Reached only after any needed Prepare, so an unsupported sample size is reported
            // only once the buffer already exists.
            if (Features.DataSize != 4)
                return ErrorCode.ErrorFuncNotSpted;

            if (count > m_dataBufLen)
                count = m_dataBufLen;

            if (rawData.Length < count)
                return ErrorCode.ErrorBufferTooSmall;

            int offset;
            Module.Event.GetStatus(EventId.EvtBufferedAoDataTransmitted, out offset);

            // Same wrap split as the 16-bit version, for example offset 3000 and count 2000 in a
            // 4096 buffer gives 1096 then 904.
            int cntFirst = Math.Min(count, m_dataBufLen - offset);

            fixed (int* pData = &rawData[0])
            {
                // Offsets are counted in ints and byte counts are samples × 4.
                OsApi.CopyMemory((void*)(((int*)(void*)m_dataPtr) + offset), (void*)pData, cntFirst * 4);
            }

            if (count > cntFirst)
            {
                fixed (int* pData = &rawData[cntFirst])
                {
                    OsApi.CopyMemory((void*)m_dataPtr, (void*)pData, (count - cntFirst) * 4);
                }
            }

            // Same hand-off flag and clear as the 16-bit overload, so handlers may use either.
            m_dataTransedCleared = true;
            Module.Event.ClearFlag(EventId.EvtBufferedAoDataTransmitted, count, 0);
            return ErrorCode.Success;
        }

        /// <summary>
        /// Buffered analog output once, means after 
        /// <see cref="Release()"/> or <see cref="Initialize(LordaViaModule)"/> method
        /// called, it has only one buffered analog output operation.
        /// </summary>
        /// <param name="asynchronous">Use overlapped I/O or not.
        /// asynchronous = true, the method will return immediately while the analog output operation
        /// runs in background(overlapped I/O); asynchronous = false, the method will
        /// not return until the operation is done(fully synchronous execution).</param>
        /// <returns>Running result. <see cref="ErrorCode"/>ErrorCode.Success means no error.</returns>

        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public ErrorCode RunOnce(bool asynchronous) 
        {
            // With asynchronous true the state moves to Running on success. With false the call
            // returns after output ends and the state stays Ready.
            return StartBfdAo(false, asynchronous);
        }

        /// <summary>
        /// Asynchronous ongoing buffered analog output until you call <see cref="Stop(int)"/> method to stop it 
        /// or fatal error happened. Belongs to overlapped I/O.
        /// </summary>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public ErrorCode Run() { return StartBfdAo(true, true); }

        /// <summary>
        /// Set the buffered analog output data to the BufferedAoCtrl.
        /// </summary>
        /// <param name="offset">The sum of count of data had been set to BufferedAoCtrl and offset.</param>
        /// <param name="count">Number of data to write.</param>
        /// <param name="rawData">the after user calibrate 16-bits unsigned integer Codes.</param>
        /// <returns>Running result. <see cref="ErrorCode"/>ErrorCode.Success means no error.</returns>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public ErrorCode SetData(int offset, int count, short[] rawData) { return SetData(count, rawData); }

        /// <summary>
        /// Set the buffered analog output data to the BufferedAoCtrl.
        /// </summary>
        /// <param name="offset">The sum of count of data had been set to BufferedAoCtrl and offset.</param>
        /// <param name="count">Number of data to set.</param>
        /// <param name="rawData">The after user calibrate 32-bits unsigned integer Codes.</param>
        /// <returns>Running result. <see cref="ErrorCode"/>ErrorCode.Success means no error.</returns>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public ErrorCode SetData(int offset, int count, int[] rawData) { return SetData(count, rawData); }

        /// <summary>
        /// Set the buffered analog output data to the BufferedAoCtrl.
        /// </summary>
        /// <param name="offset">The sum of count of data had been set to BufferedAoCtrl and offset.</param>
        /// <param name="count">Number of data to write.</param>
        /// <param name="scaledData">Voltage values to write.</param>
        /// <returns>Running result. <see cref="ErrorCode"/>ErrorCode.Success means no error.</returns>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public ErrorCode SetData(int offset, int count, double[] scaledData) { return SetData(count, scaledData); }

        #region Native events

        /// <summary>
        /// Backing delegates for the public events. OnNativeEvents copies one to a local before
        /// invoking it, and Initialize and Deinitialize check them for null.
        /// </summary>
        protected event EventHandler<BfdAoEventArgs> m_dataTransmitted;
        protected event EventHandler<BfdAoEventArgs> m_underrun;
        protected event EventHandler<BfdAoEventArgs> m_cacheEmptied;
        protected event EventHandler<BfdAoEventArgs> m_transStopped;
        protected event EventHandler<BfdAoEventArgs> m_stopped;

        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> DataTransmitted
        {
            // Every handler added also registers OnNativeEvents for the native event, and every
            // removal unregisters it. The same pattern repeats for the four events below.
            add
            {
                m_dataTransmitted += value;
                RegisterNativeEvent(EventId.EvtBufferedAoDataTransmitted, OnNativeEvents);
            }
            remove
            {
                m_dataTransmitted -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAoDataTransmitted, OnNativeEvents);
            }
        }

        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> Underrun
        {
            add
            {
                m_underrun += value;
                RegisterNativeEvent(EventId.EvtBufferedAoUnderrun, OnNativeEvents);
            }
            remove
            {
                m_underrun -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAoUnderrun, OnNativeEvents);
            }
        }

        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> CacheEmptied
        {
            add
            {
                m_cacheEmptied += value;
                RegisterNativeEvent(EventId.EvtBufferedAoCacheEmptied, OnNativeEvents);
            }
            remove
            {
                m_cacheEmptied -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAoCacheEmptied, OnNativeEvents);
            }
        }

        /// <summary>
        /// The public name differs from the backing field, but both map to
        /// EvtBufferedAoTransStopped.
        /// </summary>
        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> TransitStopped
        {
            add
            {
                m_transStopped += value;
                RegisterNativeEvent(EventId.EvtBufferedAoTransStopped, OnNativeEvents);
            }
            remove
            {
                m_transStopped -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAoTransStopped, OnNativeEvents);
            }
        }

        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> Stopped
        {
            add
            {
                m_stopped += value;
                RegisterNativeEvent(EventId.EvtBufferedAoStopped, OnNativeEvents);
            }
            remove
            {
                m_stopped -= value;
                UnregisterNativeEvent(EventId.EvtBufferedAoStopped, OnNativeEvents);
            }
        }
        #endregion

        #region IConvertClock interface implementations

        /// <summary>
        /// Supported clock sources come straight from the module's feature list, which setSource
        /// checks against.
        /// </summary>
        SignalDrop[] IConvertClock.getSptedSources()
        {
            return Features.ConvertClockSources;
        }

        SignalDrop IConvertClock.getSource()
        {
            return (SignalDrop)m_cnvtClkSrc;
        }

        /// <summary>
        /// Sources not in the feature list are rejected with an exception carrying the error code
        /// name. Accepted changes drop the state to Idle so the next write prepares again.
        /// </summary>
        void IConvertClock.setSource(SignalDrop value)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            if (Array.IndexOf(Features.ConvertClockSources, value) == -1)
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

            m_cnvtClkSrc = (int)value;
            m_ctlState = ControlState.Idle;
        }

        double IConvertClock.getRate()
        {
            return m_cnvtClkRate;
        }

        /// <summary>
        /// No range check here. Prepare sends the rate and reads back whatever the module kept.
        /// </summary>
        void IConvertClock.setRate(double rate)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            m_cnvtClkRate = rate;
            m_ctlState = ControlState.Idle;
        }
        #endregion
        #region IScanChannel interface implementations

        /// <summary>
        /// Lists every multiple of the start base below the channel maximum: a maximum of 8 with
        /// base 2 gives 0, 2, 4, 6.
        /// </summary>
        int[] IScanChannel.getSptedStarts()
        {
            int chStartBase = Features.ChannelStartBase;
            int[] starts = new int[Features.ChannelCountMax / chStartBase];
            for (int i = 0; i < starts.Length; i++)
                starts[i] = i * chStartBase;

            return starts;
        }

        int IScanChannel.getStart()
        {
            return m_channelStart;
        }

        void IScanChannel.setStart(int start)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            // Negative starts become 0 and starts at or beyond the maximum become maximum − 1.
            // Then the value is rounded down to the start base: with maximum 8 and base 4, a start
            // of 10 goes to 7 and then to 4.
            if (start < 0)
                start = 0;
            else
            {
                if (start >= Features.ChannelCountMax)
                    start = Features.ChannelCountMax - 1;
                int chStartBase = Features.ChannelStartBase;
                if (start % chStartBase != 0)
                    start = (start / chStartBase) * chStartBase;
            }

            m_channelStart = start;
            m_ctlState = ControlState.Idle;
        }

        /// <summary>
        /// Lists multiples of the count base up to ChannelCount: ChannelCount 8 with base 2 gives
        /// 2, 4, 6, 8.
        /// </summary>
        int[] IScanChannel.getSptedCounts()
        {
            int chCountBase = Features.ChannelCountBase;
            int[] counts = new int[ChannelCount / chCountBase];
            for (int i = 0; i < counts.Length; i++)
                counts[i] = (i + 1) * chCountBase;

            return counts;
        }

        int IScanChannel.getCount()
        {
            return m_channelCount;
        }

        void IScanChannel.setCount(int count)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            // Counts below the base become the base. Larger counts are first capped at
            // ChannelCount, then rounded up to the next multiple of the base: with base 2, 1
            // becomes 2 and 3 becomes 4.
            int chCountBase = Features.ChannelCountBase;
            if (count < chCountBase)
                count = chCountBase;
            else
            {
                if (count > ChannelCount)
                    count = ChannelCount;
                if (count % chCountBase != 0)
                    count = (count / chCountBase + 1) * chCountBase;
            }

            m_channelCount = count;
            m_ctlState = ControlState.Idle;
        }

        int IScanChannel.getSamples()
        {
            return m_samplesPerChan;
        }

        /// <summary>
        /// Not validated. It sets the buffer size on the next Prepare, since buffer length is
        /// samples × channel count.
        /// </summary>
        void IScanChannel.setSamples(int samples)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            m_samplesPerChan = samples;
            m_ctlState = ControlState.Idle;
        }

        int IScanChannel.getInterval()
        {
            return m_sectionPerChan;
        }

        /// <summary>
        /// The interval is the section length per channel; Prepare sends it times the channel
        /// count.
        /// </summary>
        void IScanChannel.setInterval(int interval)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            m_sectionPerChan = interval;
            m_ctlState = ControlState.Idle;
        }
        #endregion
        #region ITrigger interface implementations

        /// <summary>
        /// Trigger members choose between the two field sets by tag; each setter also throws while
        /// running and drops the state to Idle.
        /// </summary>
        SignalDrop[] ITrigger.getSptedSources(int tag)
        {
            return (tag == tagTrigger0) ?
                Features.TriggerSources : Features.Trigger1Sources;
        }

        SignalDrop ITrigger.getSource(int tag)
        {
            return (tag == tagTrigger0) ? (SignalDrop)m_trigSrc : (SignalDrop)m_trig1Src;
        }

        void ITrigger.setSource(int tag, SignalDrop value)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            // Validation goes through the interface call so that the list matching the tag is
            // used.
            if (Array.IndexOf(((ITrigger)this).getSptedSources(tag), value) == -1)
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

            if (tag == tagTrigger0)
                m_trigSrc = (int)value;
            else
                m_trig1Src = (int)value;
            m_ctlState = ControlState.Idle;
        }

        ActiveSignal ITrigger.getEdge(int tag)
        {
            return (tag == tagTrigger0) ? (ActiveSignal)m_trigEdge : (ActiveSignal)m_trig1Edge;
        }

        void ITrigger.setEdge(int tag, ActiveSignal value)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            if (tag == tagTrigger0)
                m_trigEdge = (int)value;
            else
                m_trig1Edge = (int)value;
            m_ctlState = ControlState.Idle;
        }

        double ITrigger.getLevel(int tag)
        {
            return (tag == tagTrigger0) ? m_trigLevel : m_trig1Level;
        }

        /// <summary>
        /// Level is stored unchecked; Prepare sends it and reads back the module's value.
        /// </summary>
        void ITrigger.setLevel(int tag, double value)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            if (tag == tagTrigger0)
                m_trigLevel = value;
            else
                m_trig1Level = value;
            m_ctlState = ControlState.Idle;
        }

        TriggerAction[] ITrigger.getSptedActions(int tag) 
        {
            return (tag == tagTrigger0) ? Features.TriggerActions : Features.Trigger1Actions;
        }

        TriggerAction ITrigger.getAction(int tag) 
        {
            return (tag == tagTrigger0) ? (TriggerAction)m_trigAction : (TriggerAction)m_trig1Action;
        }

        void ITrigger.setAction(int tag, TriggerAction value) 
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            // Actions are checked against the tag's supported list, like sources above.
            if (Array.IndexOf(((ITrigger)this).getSptedActions(tag), value) == -1)
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

            if (tag == tagTrigger0)
                m_trigAction = (int)value;
            else
                m_trig1Action = (int)value;
            m_ctlState = ControlState.Idle;
        }
        int ITrigger.getDelayCount(int tag)
        {
            return (tag == tagTrigger0) ? m_trigDelayPerChan : m_trig1DelayPerChan;
        }

        /// <summary>
        /// Stored per channel; Prepare scales it under item sampling.
        /// </summary>
        void ITrigger.setDelayCount(int tag, int count)
        {
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            if (tag == tagTrigger0)
                m_trigDelayPerChan = count;
            else
                m_trig1DelayPerChan = count;
            m_ctlState = ControlState.Idle;
        }
        #endregion

        /// <summary>
        /// A module is also accepted only if it reports at least one conversion clock source.
        /// </summary>
        protected override bool IsSuitable(LordaViaModule module)
        {
            return base.IsSuitable(module) &&
                module.Property.GetLength(PropertyId.CFG_FeatureConvertClockSources) != 0;
        }

        #region internal implementations

        /// <summary>
        /// Loads the module's current settings into the fields so the control starts from the
        /// device defaults, then reconnects native events for existing handlers. It fails if the
        /// base fails or buffered output is unsupported.
        /// </summary>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
                return false;
            if (!Features.BufferedAoSupported)
                return false;

            Module.Property.Get(PropertyId.CFG_ScanChannelStart, out m_channelStart);
            Module.Property.Get(PropertyId.CFG_ScanChannelCount, out m_channelCount);
            Module.Property.Get(PropertyId.CFG_SectionDataCount, out m_sectionPerChan);
            // The zero check avoids dividing by zero. A total of 2048 on 4 channels gives 512 per
            // channel and a default of 1024 samples.
            if (m_channelCount != 0)
                m_sectionPerChan = m_sectionPerChan / m_channelCount;//actual section length per channel.
            m_samplesPerChan = m_sectionPerChan * 2;//The default value is twice the section length.
            // When the module reports no section size the sample count falls back to 1024.
            if (m_samplesPerChan == 0)
                m_samplesPerChan = 1024;

            Module.Property.Get(PropertyId.CFG_ConvertClockSource, out m_cnvtClkSrc);
            Module.Property.Get(PropertyId.CFG_ConvertClockRatePerChannel, out m_cnvtClkRate);

            if (Features.TriggerSupported)
            {
                Module.Property.Get(PropertyId.CFG_TriggerSource, out m_trigSrc);
                Module.Property.Get(PropertyId.CFG_TriggerSourceEdge, out m_trigEdge);
                Module.Property.Get(PropertyId.CFG_TriggerSourceLevel, out m_trigLevel);
                Module.Property.Get(PropertyId.CFG_TriggerAction, out m_trigAction);
                Module.Property.Get(PropertyId.CFG_TriggerDelayCount, out m_trigDelayPerChan);
                // Per-channel delay under item sampling, for example 40 on 4 channels becomes 10.
                if (m_channelCount != 0 && Features.SamplingMethod == SamplingMethod.ItemSampling)
                    m_trigDelayPerChan /= m_channelCount;
            }

            // Trigger1 settings are read into their own fields, with the same per-channel delay
            // conversion.
            if (Features.TriggerSupported)
            {
                Module.Property.Get(PropertyId.CFG_TriggerSource1, out m_trig1Src);
                Module.Property.Get(PropertyId.CFG_TriggerSourceEdge1, out m_trig1Edge);
                Module.Property.Get(PropertyId.CFG_TriggerSourceLevel1, out m_trig1Level);
                Module.Property.Get(PropertyId.CFG_TriggerAction1, out m_trig1Action);
                Module.Property.Get(PropertyId.CFG_TriggerDelayCount1, out m_trig1DelayPerChan);
                if (m_channelCount != 0 && Features.SamplingMethod == SamplingMethod.ItemSampling)
                    m_trig1DelayPerChan /= m_channelCount;
            }

            // Handlers attached before initialization are connected to the new module's native
            // events here; DeinitializeControl undoes the same set.
            if (m_dataTransmitted != null)
                RegisterNativeEvent(EventId.EvtBufferedAoDataTransmitted, OnNativeEvents);
            if (m_underrun != null)
                RegisterNativeEvent(EventId.EvtBufferedAoUnderrun, OnNativeEvents);
            if (m_cacheEmptied != null)
                RegisterNativeEvent(EventId.EvtBufferedAoCacheEmptied, OnNativeEvents);
            if (m_transStopped != null)
                RegisterNativeEvent(EventId.EvtBufferedAoTransStopped, OnNativeEvents);
            if (m_stopped != null)
                RegisterNativeEvent(EventId.EvtBufferedAoStopped, OnNativeEvents);

            return true;
        }

        /// <summary>
        /// Disconnects native events for existing handlers, frees the buffer and drops the lazily
        /// created wrappers so they are rebuilt for the next module's features.
        /// </summary>
        protected override void DeinitializeControl()
        {
            if (m_dataTransmitted != null)
                UnregisterNativeEvent(EventId.EvtBufferedAoDataTransmitted, OnNativeEvents);
            if (m_underrun != null)
                UnregisterNativeEvent(EventId.EvtBufferedAoUnderrun, OnNativeEvents);
            if (m_cacheEmptied != null)
                UnregisterNativeEvent(EventId.EvtBufferedAoCacheEmptied, OnNativeEvents);
            if (m_transStopped != null)
                UnregisterNativeEvent(EventId.EvtBufferedAoTransStopped, OnNativeEvents);
            if (m_stopped != null)
                UnregisterNativeEvent(EventId.EvtBufferedAoStopped, OnNativeEvents);
            // Release runs before the base teardown because it calls into Module.
            Release();
            m_cnvtClock = null;
            m_trigger = null;
            m_trigger1 = null;
            m_scanChannel = null;
            base.DeinitializeControl();
        }

        #region implement ISerializable interface
        /// <summary>
        /// Settings are written only for an initialized control whose device mode is not Normal.
        /// Key names must match those in DeserializeControl.
        /// </summary>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            if (Initialized && SelectedDevice.DeviceMode != DeviceMode.Normal)
            {
                info.AddValue("samplesPerChan", m_samplesPerChan);
                info.AddValue("sectionPerChan", m_sectionPerChan);
                info.AddValue("channelStart", m_channelStart);
                info.AddValue("channelCount", m_channelCount);

                info.AddValue("streaming", m_streaming);

                info.AddValue("cnvtClkSrc", m_cnvtClkSrc);
                info.AddValue("cnvtClkRate", m_cnvtClkRate);

                // Trigger values are written only when the feature is present, and
                // DeserializeControl reads them under the same flags.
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
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            // Reads under the same condition as SerializeControl. Missing required keys throw from
            // the SerializationInfo getters.
            if (Initialized && SelectedDevice.DeviceMode != DeviceMode.Normal)
            {
                m_samplesPerChan = info.GetInt32("samplesPerChan");
                m_sectionPerChan = info.GetInt32("sectionPerChan");
                m_channelStart = info.GetInt32("channelStart");
                m_channelCount = info.GetInt32("channelCount");

                // GetBoolean throws SerializationException when the key is absent. That exception
                // is caught, so data saved without this key leaves the current value.
                try
                {
                    m_streaming = info.GetBoolean("streaming");
                }
                catch (SerializationException) { }

                m_cnvtClkSrc = info.GetInt32("cnvtClkSrc");
                m_cnvtClkRate = info.GetDouble("cnvtClkRate");

                if (Features.TriggerSupported)
                {
                    m_trigSrc = info.GetInt32("trigSrc");
                    m_trigEdge = info.GetInt32("trigEdge");
                    m_trigLevel = info.GetDouble("trigLevel");
                    m_trigAction = info.GetInt32("trigAction");
                    m_trigDelayPerChan = info.GetInt32("trigDelayPerChan");
                }
                if (Features.Trigger1Supported)
                {
                    // Trigger1 values are optional in the same way. If a key is missing partway,
                    // the values read before it stay assigned.
                    try
                    {
                        m_trig1Src = info.GetInt32("trig1Src");
                        m_trig1Edge = info.GetInt32("trig1Edge");
                        m_trig1Level = info.GetDouble("trig1Level");
                        m_trig1Action = info.GetInt32("trig1Action");
                        m_trig1DelayPerChan = info.GetInt32("trig1DelayPerChan");
                    }
                    catch (SerializationException) { }
                }
            }
        }
        #endregion

        /// <summary>
        /// Idle means nothing is prepared, so SetData or Prepare must come first; otherwise this
        /// returns ErrorFuncNotInited. A running control returns ErrorFuncBusy.
        /// </summary>
        protected ErrorCode StartBfdAo(bool streaming, bool async)
        {
            if (IsStateIdle())
                return ErrorCode.ErrorFuncNotInited;
            if (IsStateRunning())
                return ErrorCode.ErrorFuncBusy;

            ErrorCode ret;
            // Streaming always runs in the background, whatever async was passed.
            if (streaming)
            {
                async = true;
                ret = ((LordaViaAo)Module).BfdAoRun();
            }
            else
                ret = ((LordaViaAo)Module).BfdAoRunOnce(async);

            // Only a successful background start is marked Running. A synchronous run has finished
            // by the time it returns, so the state stays Ready.
            if (async && ret == ErrorCode.Success)
                m_ctlState = ControlState.Running;

            return ret;
        }

        /// <summary>
        /// Routes each native event to its public event. Events that arrive while Idle, after
        /// Release or before Prepare, are dropped.
        /// </summary>
        private void OnNativeEvents(EventId id)
        {
            if (IsStateIdle())
                return;

            switch (id)
            {
                case EventId.EvtBufferedAoDataTransmitted:
                    {
                        // Reset before the handler runs. SetData sets it back to true, so the flag
                        // is cleared below only when the handler wrote no data.
                        m_dataTransedCleared = false;

                        int index;
                        int count = Module.Event.GetStatus(id, out index);
                        // Rounds down to whole scans: 1030 samples on 4 channels gives 1028. Fewer
                        // samples than channels gives 0 and no event.
                        count = count / m_channelCount * m_channelCount;//samples
                        if (count > 0)
                        {
                            EventHandler<BfdAoEventArgs> ev = m_dataTransmitted;
                            if (ev != null)
                                ev.Invoke(this, new BfdAoEventArgs(index, count));
                        }

                        // A handler that did not write is followed by a clear with count 0.
                        if (!m_dataTransedCleared)//check if clear flags done
                            Module.Event.ClearFlag(id, 0, 0);
                    } break;
                // The underrun flag is cleared only when a handler is attached and has run.
                case EventId.EvtBufferedAoUnderrun:
                    {
                        int index;
                        int count = Module.Event.GetStatus(id, out index);
                        EventHandler<BfdAoEventArgs> ev = m_underrun;
                        if (ev != null)
                        {
                            ev.Invoke(this, new BfdAoEventArgs(index, count));
                            Module.Event.ClearFlag(id, 0, 0);
                        }
                    } break;
                // Index and count come from the DataTransmitted status, so the handler sees the
                // buffer position at the time of the stop; no flag is cleared.
                case EventId.EvtBufferedAoTransStopped:
                    {
                        int index;
                        int count = Module.Event.GetStatus(EventId.EvtBufferedAoDataTransmitted, out index);
                        EventHandler<BfdAoEventArgs> ev = m_transStopped;
                        if (ev != null)
                            ev.Invoke(this, new BfdAoEventArgs(index, count));
                    } break;
                case EventId.EvtBufferedAoStopped:
                    {
                        int index;
                        // Stopped reports position the same way and leaves the state unchanged.
                        int count = Module.Event.GetStatus(EventId.EvtBufferedAoDataTransmitted, out index);
                        EventHandler<BfdAoEventArgs> ev = m_stopped;
                        if (ev != null)
                        {
                            ev.Invoke(this, new BfdAoEventArgs(index, count));
                        }
                    } break;
                // No position is reported, and the flag is cleared only after a handler has run.
                case EventId.EvtBufferedAoCacheEmptied:
                    {
                        EventHandler<BfdAoEventArgs> ev = m_cacheEmptied;
                        if (ev != null)
                        {
                            ev.Invoke(this, BfdAoEventArgs.Empty);
                            Module.Event.ClearFlag(id, 0, 0);
                        }
                    } break;
            }
        }
        #endregion
    }
}
