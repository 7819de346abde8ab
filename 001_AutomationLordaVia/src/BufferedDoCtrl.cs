/*
 * Configures and runs buffered digital output on a device module through a small state machine
 * (Idle, Ready, Running, Stopped). Scan-port, convert-clock and trigger settings sit in private
 * fields and are edited through the ScanPort, ConvertClock and Trigger helper objects, which call
 * back through the explicit IScanPort, IConvertClock and ITrigger methods. Each of those setters
 * returns the control to Idle, so the next Prepare writes every setting to the module, reads some
 * back and has the module allocate a native output buffer. SetData copies bytes into that buffer
 * as a ring, starting at the offset the module reports, and Start or RunOnce begins output. Native
 * buffered-DO events arrive in OnNativeEvents, which forwards them to the public .NET events and
 * clears the module's event flags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;

namespace Automation.LordaVia
{
    /// <summary>
    /// Arguments used for digital output events.
    /// </summary>
    public class BfdDoEventArgs : EventArgs
     {
        /// <summary>
        /// Filled by OnNativeEvents from the module's event status: a position in the output buffer
        /// and the count reported with it. Both can be changed after construction through the
        /// properties.
        /// </summary>
        private int m_offset;
        private int m_count;

        /// <summary>
        /// Memberfunction: BfdDoEventArgs's default constructor
        /// </summary>
        public BfdDoEventArgs(int offset, int count)
        {
            m_offset = offset;
            m_count = count;
        }
        /// <summary>
        /// The offset of the buffer when event raised.
        /// </summary>
        public int Offset
        {
            set { m_offset = value; }
            get { return m_offset; }
        }

        /// <summary>
        /// The valid output count when the event raised.
        /// </summary>
        public int Count
        {
            set { m_count = value; }
            get { return m_count; }
        }

        /// <summary>
        /// Represents a digital output event with no any info.
        /// </summary>
        public readonly static new BfdDoEventArgs Empty = new BfdDoEventArgs(0, 0);
    }

    /// <summary>
    /// This class provides the methods and Properties to control  Buffered digital output function..
    /// </summary>
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("DataTransmitted")]
    [ToolboxBitmap(typeof(BufferedDoCtrl), "Icon.BufferedDoCtrl.bmp")]
    [ToolboxItem(false)]
    [Browsable(false)]
    [DesignTimeVisible(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.ComponentModel.Designer("Automation.LordaVia.Design.BufferedDoDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]

    public class BufferedDoCtrl : DoCtrlBase, IConvertClock, IScanPort, ITrigger
    {
        #region members

        /// <summary>
        /// Native output buffer returned by BfdDoPrepare. It stays zero until Prepare succeeds and
        /// is reset by Release. SetData writes into it at offsets below m_dataBufLen.
        /// </summary>
        private IntPtr m_dataPtr = IntPtr.Zero;
        /// <summary>
        /// Set in Prepare to samples per port times port count. SetData treats it as a byte count,
        /// one byte per sample.
        /// </summary>
        private int m_dataBufLen;//data buffer length

        /// <summary>
        /// Read only by Start. RunOnce always runs without streaming, whatever this holds.
        /// </summary>
        private bool m_streaming;
        /// <summary>
        /// Set by SetData and cleared by OnNativeEvents just before it raises DataTransmitted. If a
        /// handler calls SetData, which clears the flag with a real count, OnNativeEvents then
        /// skips its own ClearFlag(id, 0, 0).
        /// </summary>
        private bool m_dataTransedCleared;
        /// <summary>
        /// Idle means not prepared or settings changed, Ready means prepared, Running means an
        /// asynchronous start succeeded, and Stopped means the module reported the stop.
        /// IsStateRunning moves the state from Running to Stopped on demand.
        /// </summary>
        private ControlState m_ctlState;// status value of BfdDo capture

        //properties of integrator
        private int m_sectionPerPort;
        /// <summary>
        /// Per-port buffer size. InitializeControl defaults it to twice the section size, or to
        /// 1024 when that is zero.
        /// </summary>
        private int m_samplesPerPort;  // samples per port
        private int m_portStart;
        private int m_portCount;
        private ScanPort m_scanPort;

        private int m_cnvtClkSrc;
        private double m_cnvtClkRate;
        private ConvertClock m_cnvtClock;

        /// <summary>
        /// Tag passed to the first Trigger object. The ITrigger methods choose the field set by
        /// comparing the tag with tagTrigger1, so any other tag selects these fields.
        /// </summary>
        private const int tagTrigger0 = 0;
        private int m_trigSrc;
        private int m_trigEdge;
        private double m_trigLevel;
        private int m_trigAction;
        /// <summary>
        /// Stored per port. In cycle-oriented sampling the module receives this times the port
        /// count. For example, 10 with 4 ports writes 40, and reading back gives 40 / 4 = 10.
        /// </summary>
        private int m_trigDelayPerChan;
        private Trigger m_trigger;

        /// <summary>
        /// Tag and fields for the second trigger, used only when Features.Trigger1Supported is
        /// true.
        /// </summary>
        private const int tagTrigger1 = 1;
        private int m_trigSrc1;
        private int m_trigEdge1;
        private double m_trigLevel1;
        private int m_trigAction1;
        private int m_trigDelayPerChan1;
        private Trigger m_trigger1;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor to create a BufferedDoCtrl object.
        /// </summary>

        public BufferedDoCtrl()
        {
        }

        /// <summary>
        /// Constructor to create a BufferedDoCtrl object.
        /// </summary>
        /// <param name="container">the container of the created new BufferedDoCtrl object</param>
        public BufferedDoCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
        }
        #endregion



        #region Methods

        /// <summary>
        /// Event Model API:Registers an event handler for the events occur when data transmitted.
        /// </summary>
        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> DataTransmitted
        {
            // Every add stores the handler and asks the module to route this event id to
            // OnNativeEvents. The other events below follow the same pattern with their own ids.
            add
            {
                m_dataTransmitted += value;
                RegisterNativeEvent(EventId.EvtBufferedDoDataTransmitted, OnNativeEvents);
            }
            remove
            {
                // Every remove drops the handler and unregisters the native route for this id,
                // even while other handlers are still attached.
                m_dataTransmitted -= value;
                UnregisterNativeEvent(EventId.EvtBufferedDoDataTransmitted, OnNativeEvents);
            }
        }
        /// <summary>
        /// Backing delegate for DataTransmitted. InitializeControl and DeinitializeControl check it
        /// for null to decide whether to register the native event.
        /// </summary>
        protected event EventHandler<BfdDoEventArgs> m_dataTransmitted;

        /// <summary>
        /// Event Model API:Registers an event handler for the events occur when buffered Do underrun.
        /// </summary>
        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> Underrun
        {
            add
            {
                m_underrun += value;
                RegisterNativeEvent(EventId.EvtBufferedDoUnderrun, OnNativeEvents);
            }
            remove
            {
                m_underrun -= value;
                UnregisterNativeEvent(EventId.EvtBufferedDoUnderrun, OnNativeEvents);
            }
        }
        protected event EventHandler<BfdDoEventArgs> m_underrun;
        /// <summary>
        /// Event Model API:Registers an event handler for the events occur when Cache becomes empty when asynchronous write.
        /// </summary>
        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> CacheEmptied
        {
            add
            {
                m_cacheEmptied += value;
                RegisterNativeEvent(EventId.EvtBufferedDoCacheEmptied, OnNativeEvents);
            }
            remove
            {
                m_cacheEmptied -= value;
                UnregisterNativeEvent(EventId.EvtBufferedDoCacheEmptied, OnNativeEvents);
            }
        }
        protected event EventHandler<BfdDoEventArgs> m_cacheEmptied;

        /// <summary>
        /// Event Model API:Registers an event handler for the events occur when buffered Do transmitting is stopped and all data already transferred.
        /// </summary>
        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> TransitStopped
        {
            add
            {
                m_transStopped += value;
                RegisterNativeEvent(EventId.EvtBufferedDoTransStopped, OnNativeEvents);
            }
            remove
            {
                m_transStopped -= value;
                UnregisterNativeEvent(EventId.EvtBufferedDoTransStopped, OnNativeEvents);
            }
        }
        protected event EventHandler<BfdDoEventArgs> m_transStopped;

        /// <summary>
        /// Event Model API:Registers an event handler for the events occur when BfdDo is stopped in the inner Thread.
        /// </summary>
        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> Stopped
        {
            add
            {
                m_stopped += value;
                RegisterNativeEvent(EventId.EvtBufferedDoStopped, OnNativeEvents);
            }
            remove
            {
                m_stopped -= value;
                UnregisterNativeEvent(EventId.EvtBufferedDoStopped, OnNativeEvents);
            }
        }
        protected event EventHandler<BfdDoEventArgs> m_stopped;
        /// <summary>
        /// Data buffer handle which stores digital output data.
        /// </summary>
        [Browsable(false)]
        public IntPtr Buffer
        {
            get { return m_dataPtr; }
        }

        /// <summary>
        /// Gets the total sample count of buffered Do operation.
        /// </summary>
        [Browsable(false)]
        public int BufferCapacity
        {
            // Same product Prepare uses for the buffer length. For example, 1024 samples per port
            // on 2 ports gives 2048.
            get { return (int)(m_samplesPerPort * m_portCount); }
        }

        /// <summary>
        /// Gets the present running state.
        /// </summary>
        [Browsable(false)]
        public ControlState State
        {
            get
            {
                // Called for its side effect: after an asynchronous run ends, the module's stopped
                // status turns Running into Stopped before the state is returned.
                IsStateRunning();
                return m_ctlState;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether to run streaming data.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Streaming or not.")]
        public bool Streaming
        {
            get
            {
                return m_streaming;
            }
            set
            {
                // Throws with the ErrorFuncBusy name as the message while running. Unlike the
                // other setters it leaves the state unchanged, so the new value is used by the
                // next Start without another Prepare.
                if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
                m_streaming = value;
            }
        }

        /// <summary>
        /// The ScanPort settings.
        /// </summary>
        [Description("The scan port settings.")]
        public ScanPort ScanPort
        {
            get
            {
                // Created on first access only when buffered DO is supported. Otherwise it returns
                // null.
                if (Features.BufferedDoSupported)
                    if (m_scanPort == null) m_scanPort = new ScanPort(this);

                return m_scanPort;
            }
        }
        /// <summary>
        /// Gets the ConvertClock settings.
        /// </summary>
        [Description("The convert clock settings.")]
        public ConvertClock ConvertClock
        {
            get
            {
                if (Features.BufferedDoSupported)
                    if (m_cnvtClock == null) m_cnvtClock = new ConvertClock(this);
                return m_cnvtClock;
            }
        }

        /// <summary>
        /// Gets the <see cref="Trigger"/> settings.
        /// </summary>
        [Description("The trigger settings.")]
        public Trigger Trigger
        {
            get
            {
                // Null when the device lacks trigger support. Trigger1 follows the same rule with
                // Trigger1Supported.
                if (Features.TriggerSupported)
                    if (m_trigger == null) m_trigger = new Trigger(this, tagTrigger0);
                return m_trigger;
            }
        }

        /// <summary>
        /// Gets the <see cref="Trigger"/> settings.
        /// </summary>
        [Description("The trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                if (Features.Trigger1Supported)
                    if (m_trigger1 == null) m_trigger1 = new Trigger(this, tagTrigger1);
                return m_trigger1;
            }
        }

        /// <summary>
        ///  Api function: Prepares buffered data output.
        /// </summary>
        public ErrorCode Prepare()
        {
            // A running control is refused. Ready or Stopped returns Success without resending
            // anything, so the settings reach the module only from Idle, which every setter
            // restores.
            if (IsStateRunning()) return ErrorCode.ErrorFuncBusy;
            if (IsStateReady()) return ErrorCode.Success;

            // The module takes the section as a total over all ports. For example, 512 per port on
            // 2 ports writes 1024.
            Module.Property.Set(PropertyId.CFG_DoSectionDataCount, m_sectionPerPort * m_portCount);
            Module.Property.Set(PropertyId.CFG_DoScanPortStart, m_portStart);
            Module.Property.Set(PropertyId.CFG_DoScanPortCount, m_portCount);
            Module.Property.Set(PropertyId.CFG_DoConvertClockSource, m_cnvtClkSrc);
            Module.Property.Set(PropertyId.CFG_DoConvertClockRatePerPort, m_cnvtClkRate);

            if (Features.TriggerSupported)
            {
                Module.Property.Set(PropertyId.CFG_DoTriggerSource, m_trigSrc);
                Module.Property.Set(PropertyId.CFG_DoTriggerSourceEdge, m_trigEdge);
                Module.Property.Set(PropertyId.CFG_DoTriggerSourceLevel, m_trigLevel);
                Module.Property.Set(PropertyId.CFG_DoTriggerAction, m_trigAction);
                if (Features.SamplingMethod == SamplingMethod.CycleOriented)
                {
                    // Cycle-oriented sampling counts the delay across all scanned ports, so the
                    // per-port value is scaled up.
                    Module.Property.Set(PropertyId.CFG_DoTriggerDelayCount, m_trigDelayPerChan * m_portCount);
                }
                else
                {
                    Module.Property.Set(PropertyId.CFG_DoTriggerDelayCount, m_trigDelayPerChan);
                }
                if (Features.Trigger1Supported)//阈值触发2
                {
                    Module.Property.Set(PropertyId.CFG_DoTriggerSource1, m_trigSrc1);
                    Module.Property.Set(PropertyId.CFG_DoTriggerSourceEdge1, m_trigEdge1);
                    Module.Property.Set(PropertyId.CFG_DoTriggerSourceLevel1, m_trigLevel1);
                    Module.Property.Set(PropertyId.CFG_DoTriggerAction1, m_trigAction1);
                    if (Features.SamplingMethod == SamplingMethod.CycleOriented)
                    {
                        Module.Property.Set(PropertyId.CFG_DoTriggerDelayCount1, m_trigDelayPerChan1 * m_portCount);
                    }
                    else
                    {
                        Module.Property.Set(PropertyId.CFG_DoTriggerDelayCount1, m_trigDelayPerChan1);
                    }
                }
            }

            // Reads back after writing, so the fields hold what the module now reports rather than
            // only what was requested.
            Module.Property.Get(PropertyId.CFG_DoScanPortStart, out m_portStart);
            Module.Property.Get(PropertyId.CFG_DoScanPortCount, out m_portCount);
            Module.Property.Get(PropertyId.CFG_DoConvertClockRatePerPort, out m_cnvtClkRate);
            if (Features.TriggerSupported)
            {
                Module.Property.Get(PropertyId.CFG_DoTriggerSourceLevel, out m_trigLevel);
                Module.Property.Get(PropertyId.CFG_DoTriggerDelayCount, out m_trigDelayPerChan);
                if (Features.SamplingMethod == SamplingMethod.CycleOriented)
                {
                    // Converts the module's total delay back to a per-port value, mirroring the
                    // multiplication above.
                    m_trigDelayPerChan /= m_portCount;
                }
                if (Features.Trigger1Supported)
                {
                    Module.Property.Get(PropertyId.CFG_DoTriggerSourceLevel1, out m_trigLevel1);
                    Module.Property.Get(PropertyId.CFG_DoTriggerDelayCount1, out m_trigDelayPerChan1);
                    if (Features.SamplingMethod == SamplingMethod.CycleOriented)
                    {
                        m_trigDelayPerChan1 /= m_portCount;
                    }
                }
            }

            // Buffer length is the full capacity; BfdDoPrepare fills m_dataPtr with the native
            // buffer.
            m_dataBufLen = (int)(m_samplesPerPort * m_portCount);
            ErrorCode ret = ((LordaViaDio)Module).BfdDoPrepare(m_dataBufLen, out m_dataPtr);
            // Success makes the control Ready. Any failure leaves it Idle, so the next call to
            // Prepare or SetData tries again.
            m_ctlState = (ret == ErrorCode.Success) ? ControlState.Ready : ControlState.Idle;
            return ret;
        }

        /// <summary>
        ///  Api function: default mode the output(non dma output) is running in the inner Thread.
        /// </summary>
        public ErrorCode RunOnce()
        {
            // Synchronous, non-streaming run. Because async is false, StartBfdDo never sets
            // Running here, and the state stays Ready.
            return StartBfdDo(false, false);
        }

        /// <summary>
        /// API function:Starts the Output function,The streaming(dma) is selectable.
        /// </summary>
        public ErrorCode Start()
        {
            // Always asynchronous. m_streaming decides whether the continuous BfdDoRun or the
            // one-shot BfdDoRunOnce is used.
            return StartBfdDo(m_streaming, true);
        }

        /// <summary>
        /// Api Function:stop buffered Do output
        /// </summary>
        public ErrorCode Stop(int action)
        {
            ErrorCode ret = ErrorCode.Success;
            // Does nothing and reports Success when the control is Idle. The action value goes
            // unchanged to the module. The state is not changed here; IsStateRunning notices the
            // stop later through the module's stopped status.
            if (!IsStateIdle()) ret = ((LordaViaDio)Module).BfdDoStop(action);
            return ret;
        }

        /// <summary>
        /// Api Function:Release buffer buffered Do output.
        /// </summary>
        public void Release()
        {
            // Only a prepared control is released. The fields are reset before the native release,
            // and the Idle state means the next SetData or Prepare allocates a new buffer.
            if (!IsStateIdle())
            {
                m_ctlState = ControlState.Idle;
                m_dataPtr = IntPtr.Zero;
                m_dataBufLen = 0;
                ((LordaViaDio)Module).BfdDoRelease();
            }
        }
        /// <summary>
        /// do port value set function.
        /// </summary>
        /// <param name="portData">buffer for do output</param>
        /// <param name="count">length of buffer</param>
        public unsafe ErrorCode SetData(int count, byte[] portData)
        {
            // Writing to an unprepared control prepares it first and returns any Prepare error.
            if (IsStateIdle())
            {
                ErrorCode err = Prepare();
                if (err != ErrorCode.Success) return err;
            }
            // Counts larger than the buffer are cut to its length. portData must then hold at
            // least that many bytes.
            if (count > m_dataBufLen) count = (int)m_dataBufLen;
            if (portData.Length < count) return ErrorCode.ErrorBufferTooSmall;

            int offset;
            // The DataTransmitted status gives the buffer offset where the new data is to go.
            Module.Event.GetStatus(EventId.EvtBufferedDoDataTransmitted, out offset);
            // Splits the copy at the end of the ring. With a buffer of 1000, offset 800 and count
            // 300, 200 bytes go to 800–999 and the remaining 100 go to the start.
            int block1 = Math.Min(count, (int)m_dataBufLen - offset);

            fixed (byte* src = &portData[0])
            {
                OsApi.CopyMemory((byte*)(void*)m_dataPtr + offset, src, block1);
            }
            if (count > block1)
            {
                fixed (byte* src1 = &portData[block1])
                {
                    OsApi.CopyMemory((void*)m_dataPtr, src1, count - block1);
                }
            }
            // Tells OnNativeEvents that the flag was already cleared with a real count, so it must
            // not clear it again with 0.
            m_dataTransedCleared = true;
            // Passes the number of bytes written to the module along with the flag clear.
            Module.Event.ClearFlag(EventId.EvtBufferedDoDataTransmitted, count, 0);
            return ErrorCode.Success;
        }
        #endregion

        #region internal
        SignalDrop[] IConvertClock.getSptedSources()
        {
            return Features.ConvertClockSources;
        }

        SignalDrop IConvertClock.getSource()
        {
            return (SignalDrop)m_cnvtClkSrc;
        }

        /// <summary>
        /// The source must appear in Features.ConvertClockSources, or the method throws with the
        /// ErrorPropValueNotSpted name. Returning to Idle makes the next Prepare send the new
        /// source.
        /// </summary>
        void IConvertClock.setSource(SignalDrop value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            if (Array.IndexOf<SignalDrop>(Features.ConvertClockSources, value) == -1)
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

            m_cnvtClkSrc = (int)value;
            m_ctlState = ControlState.Idle;
        }

        double IConvertClock.getRate()
        {
            return this.m_cnvtClkRate;
        }

        void IConvertClock.setRate(double value)
        {
            // The rate is stored as given. Prepare later reads back the rate the module reports.
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            this.m_cnvtClkRate = value;
            m_ctlState = ControlState.Idle;
        }

        //IScanPort
        int[] IScanPort.getSptedStarts()
        {
            // Valid starts are 0 through PortCount - 1.
            int[] values = new int[m_features.PortCount];
            for (int i = 0; i < values.Length; i++)
                values[i] = i;
            return values;
        }

        int IScanPort.getStart()
        {
            return this.m_portStart;
        }

        void IScanPort.setStart(int value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            // Out-of-range values are clamped instead of rejected. With 4 ports, 7 becomes 3 and
            // -2 becomes 0.
            if (value < 0)
            {
                value = 0;
            }
            else if (value >= Features.PortCount)
            {
                value = Features.PortCount - 1;
            }

            this.m_portStart = value;
            m_ctlState = ControlState.Idle;
        }

        int[] IScanPort.getSptedCounts()
        {
            // Valid counts are 1 through PortCount.
            int[] values = new int[m_features.PortCount];
            for (int i = 0; i < values.Length; i++)
                values[i] = i + 1;
            return values;
        }

        int IScanPort.getCount()
        {
            return this.m_portCount;
        }

        void IScanPort.setCount(int value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            // Clamped to 1..PortCount. With 4 ports, 0 becomes 1 and 9 becomes 4.
            if (value < 1)
            {
                value = 1;
            }
            else if (value > Features.PortCount)
            {
                value = Features.PortCount;
            }

            this.m_portCount = value;
            m_ctlState = ControlState.Idle;
        }

        int IScanPort.getSamples()
        {
            return this.m_samplesPerPort;
        }

        void IScanPort.setSamples(int value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            // Changes the buffer size through BufferCapacity the next time Prepare runs.
            m_samplesPerPort = value;
            m_ctlState = ControlState.Idle;
        }

        int IScanPort.getInterval()
        {
            return m_sectionPerPort;
        }

        void IScanPort.setInterval(int value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());

            // Stored per port. Prepare multiplies it by the port count to get the module's section
            // count.
            m_sectionPerPort = value;
            m_ctlState = ControlState.Idle;
        }

        SignalDrop[] ITrigger.getSptedSources(int tag)
        {
            return Features.TriggerSources;
        }

        SignalDrop ITrigger.getSource(int tag)
        {
            // Any tag other than tagTrigger1 reads the first trigger's fields. The getters and
            // setters below pick fields the same way.
            return (SignalDrop)(tag == tagTrigger1 ? m_trigSrc1 : m_trigSrc);
        }

        void ITrigger.setSource(int tag, SignalDrop value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            // Sources are checked against Features.TriggerSources for both triggers. Edge, level
            // and delay setters store their values unchecked.
            if (Array.IndexOf<SignalDrop>(Features.TriggerSources, value) == -1)
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            if (tag == tagTrigger1) m_trigSrc1 = (int)value; else m_trigSrc = (int)value;
            m_ctlState = ControlState.Idle;
        }

        ActiveSignal ITrigger.getEdge(int tag)
        {
            return (ActiveSignal)(tag == tagTrigger1 ? m_trigEdge1 : m_trigEdge);
        }

        void ITrigger.setEdge(int tag, ActiveSignal value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            if (tag == tagTrigger1) m_trigEdge1 = (int)value; else m_trigEdge = (int)value;
            m_ctlState = ControlState.Idle;
        }

        double ITrigger.getLevel(int tag)
        {
            return tag == tagTrigger1 ? this.m_trigLevel1 : this.m_trigLevel;
        }

        void ITrigger.setLevel(int tag, double value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            if (tag == tagTrigger1) this.m_trigLevel1 = value; else this.m_trigLevel = value;
            m_ctlState = ControlState.Idle;
        }

        TriggerAction[] ITrigger.getSptedActions(int tag)
        {
            return Features.TriggerActions;
        }

        TriggerAction ITrigger.getAction(int tag)
        {
            return (TriggerAction)(tag == tagTrigger1 ? m_trigAction1 : m_trigAction);
        }

        void ITrigger.setAction(int tag, TriggerAction value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            // Actions are checked against Features.TriggerActions, the same list for both tags.
            if (Array.IndexOf<TriggerAction>(Features.TriggerActions, value) == -1)
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            if (tag == tagTrigger1) m_trigAction1 = (int)value; else m_trigAction = (int)value;
            m_ctlState = ControlState.Idle;
        }

        int ITrigger.getDelayCount(int tag)
        {
            return tag == tagTrigger1 ? this.m_trigDelayPerChan1 : this.m_trigDelayPerChan;
        }

        void ITrigger.setDelayCount(int tag, int value)
        {
            if (IsStateRunning()) throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            if (tag == tagTrigger1) this.m_trigDelayPerChan1 = value; else this.m_trigDelayPerChan = value;
            m_ctlState = ControlState.Idle;
        }

        #endregion

        #region  protected section

        protected override bool IsSuitable(LordaViaModule module)
        {
            // A module fits only if it passes the base checks and reports a non-empty list of DO
            // convert clock sources.
            return base.IsSuitable(module) &&
                module.Property.GetLength(PropertyId.CFG_FeatureDoConvertClockSources) != 0;
        }

        protected override bool InitializeControl()
        {
            // Loads the module's current configuration into the fields. It fails when the base
            // setup fails or when buffered DO is unsupported.
            if (!base.InitializeControl())
                return false;

            if (!Features.BufferedDoSupported)
                return false;

            Module.Property.Get(PropertyId.CFG_DoScanPortStart, out m_portStart);
            Module.Property.Get(PropertyId.CFG_DoScanPortCount, out m_portCount);
            Module.Property.Get(PropertyId.CFG_DoSectionDataCount, out m_sectionPerPort);
            // The module's section count is a total over ports, so it is converted to per port.
            // For example, 1024 on 2 ports gives 512 per port and 1024 samples per port. The
            // division is skipped when the port count is zero.
            if (m_portCount != 0) m_sectionPerPort /= m_portCount;
            m_samplesPerPort = m_sectionPerPort * 2;
            // Falls back to 1024 samples per port when the section size is zero.
            if (m_samplesPerPort == 0) m_samplesPerPort = 1024;

            Module.Property.Get(PropertyId.CFG_DoConvertClockSource, out m_cnvtClkSrc);
            Module.Property.Get(PropertyId.CFG_DoConvertClockRatePerPort, out m_cnvtClkRate);

            if (Features.TriggerSupported)
            {
                Module.Property.Get(PropertyId.CFG_DoTriggerSource, out m_trigSrc);
                Module.Property.Get(PropertyId.CFG_DoTriggerSourceEdge, out m_trigEdge);
                Module.Property.Get(PropertyId.CFG_DoTriggerSourceLevel, out m_trigLevel);
                Module.Property.Get(PropertyId.CFG_DoTriggerAction, out m_trigAction);
                Module.Property.Get(PropertyId.CFG_DoTriggerDelayCount, out m_trigDelayPerChan);
                // Converts the module's total delay to a per-port value. It is guarded against a
                // zero port count here, unlike the same step in Prepare.
                if (m_portCount != 0 && Features.SamplingMethod == SamplingMethod.CycleOriented)
                {
                    m_trigDelayPerChan /= m_portCount;
                }
                if (Features.Trigger1Supported)//阈值触发2
                {
                    Module.Property.Get(PropertyId.CFG_DoTriggerSource1, out m_trigSrc1);
                    Module.Property.Get(PropertyId.CFG_DoTriggerSourceEdge1, out m_trigEdge1);
                    Module.Property.Get(PropertyId.CFG_DoTriggerSourceLevel1, out m_trigLevel1);
                    Module.Property.Get(PropertyId.CFG_DoTriggerAction1, out m_trigAction1);
                    Module.Property.Get(PropertyId.CFG_DoTriggerDelayCount1, out m_trigDelayPerChan1);
                    if (m_portCount != 0 && Features.SamplingMethod == SamplingMethod.CycleOriented)
                    {
                        m_trigDelayPerChan1 /= m_portCount;
                    }
                }
            }

            // Handlers attached before initialization are registered with the module now, so they
            // start receiving native events.
            if (m_dataTransmitted != null)
                RegisterNativeEvent(EventId.EvtBufferedDoDataTransmitted, OnNativeEvents);
            if (m_underrun != null)
                RegisterNativeEvent(EventId.EvtBufferedDoUnderrun, OnNativeEvents);
            if (m_cacheEmptied != null)
                RegisterNativeEvent(EventId.EvtBufferedDoCacheEmptied, OnNativeEvents);
            if (m_transStopped != null)
                RegisterNativeEvent(EventId.EvtBufferedDoTransStopped, OnNativeEvents);
            if (m_stopped != null)
                RegisterNativeEvent(EventId.EvtBufferedDoStopped, OnNativeEvents);
            return true;
        }

        protected override void DeinitializeControl()
        {
            // Unregisters native events for attached handlers, releases the buffer, then drops the
            // lazily created settings objects so they are rebuilt on next access.
            if (m_dataTransmitted != null)
                UnregisterNativeEvent(EventId.EvtBufferedDoDataTransmitted, OnNativeEvents);
            if (m_underrun != null)
                UnregisterNativeEvent(EventId.EvtBufferedDoUnderrun, OnNativeEvents);
            if (m_cacheEmptied != null)
                UnregisterNativeEvent(EventId.EvtBufferedDoCacheEmptied, OnNativeEvents);
            if (m_transStopped != null)
                UnregisterNativeEvent(EventId.EvtBufferedDoTransStopped, OnNativeEvents);
            if (m_stopped != null)
                UnregisterNativeEvent(EventId.EvtBufferedDoStopped, OnNativeEvents);

            this.Release();
            this.m_cnvtClock = null;
            this.m_trigger = null;
            this.m_scanPort = null;
            base.DeinitializeControl();
        }

        internal override void SerializeControl(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing is written when the control is uninitialized or the device is opened in
            // write mode. Otherwise the keys written here must match those DeserializeControl
            // reads.
            if (!Initialized) return;
            if (SelectedDevice.DeviceMode == AccessMode.ModeWrite) return;

            info.AddValue("samplesPerPort", m_samplesPerPort);
            info.AddValue("sectionPerPort", m_sectionPerPort);
            info.AddValue("portStart", m_portStart);
            info.AddValue("portCount", m_portCount);

            info.AddValue("streaming", m_streaming);

            info.AddValue("cnvtClkSrc", m_cnvtClkSrc);
            info.AddValue("cnvtClkRate", m_cnvtClkRate);

            // Trigger keys are written only for the supported triggers, so deserialization needs
            // the same Features flags to find them.
            if (Features.TriggerSupported)
            {
                info.AddValue("trigSrc", m_trigSrc);
                info.AddValue("trigEdge", m_trigEdge);
                info.AddValue("trigLevel", m_trigLevel);
                info.AddValue("trigAction", m_trigAction);
                info.AddValue("trigDelayPerChan", m_trigDelayPerChan);
                if (Features.Trigger1Supported)
                {
                    info.AddValue("trigSrc1", m_trigSrc1);
                    info.AddValue("trigEdge1", m_trigEdge1);
                    info.AddValue("trigLevel1", m_trigLevel1);
                    info.AddValue("trigAction1", m_trigAction1);
                    info.AddValue("trigDelayPerChan1", m_trigDelayPerChan1);
                }
            }
        }

        internal override void DeserializeControl(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.DeserializeControl(info, context);

            // Mirrors SerializeControl's conditions and keys. The fields are overwritten but
            // m_ctlState is not touched.
            if (!Initialized) return;
            if (SelectedDevice.DeviceMode == AccessMode.ModeWrite) return;

            m_samplesPerPort = info.GetInt32("samplesPerPort");
            m_sectionPerPort = info.GetInt32("sectionPerPort");
            m_portStart = info.GetInt32("portStart");
            m_portCount = info.GetInt32("portCount");

            m_streaming = info.GetBoolean("streaming");
            m_cnvtClkSrc = info.GetInt32("cnvtClkSrc");
            m_cnvtClkRate = info.GetDouble("cnvtClkRate");

            if (Features.TriggerSupported)
            {
                m_trigSrc = info.GetInt32("trigSrc");
                m_trigEdge = info.GetInt32("trigEdge");
                m_trigLevel = info.GetDouble("trigLevel");
                m_trigAction = info.GetInt32("trigAction");
                m_trigDelayPerChan = info.GetInt32("trigDelayPerChan");
                if (Features.Trigger1Supported)
                {
                    m_trigSrc1 = info.GetInt32("trigSrc1");
                    m_trigEdge1 = info.GetInt32("trigEdge1");
                    m_trigLevel1 = info.GetDouble("trigLevel1");
                    m_trigAction1 = info.GetInt32("trigAction1");
                    m_trigDelayPerChan1 = info.GetInt32("trigDelayPerChan1");
                }
            }
        }


        protected ErrorCode StartBfdDo(bool streaming, bool async)
        {
            // Requires a prepared buffer: Idle returns ErrorFuncNotInited, while Ready or Stopped
            // may start.
            if (IsStateIdle()) return ErrorCode.ErrorFuncNotInited;
            if (IsStateRunning()) return ErrorCode.ErrorFuncBusy;

            ErrorCode ret;
            if (streaming)
            {
                // Streaming always runs asynchronously, whatever the caller passed.
                async = true;
                ret = ((LordaViaDio)Module).BfdDoRun();
            }
            else
            {
                ret = ((LordaViaDio)Module).BfdDoRunOnce(async);
            }
            // Only a successful asynchronous start enters Running. A synchronous run leaves the
            // state as it was.
            if (async && ret == ErrorCode.Success)
                m_ctlState = ControlState.Running;
            return ret;
        }

        //when native events occurred, if necessary, try to cacth them and transfer to delegates.
        private void OnNativeEvents(EventId id)
        {
            // Events that arrive while unprepared or after Release are ignored.
            if (IsStateIdle()) return;

            int count, offset;
            switch (id)
            {
                case EventId.EvtBufferedDoDataTransmitted:
                    m_dataTransedCleared = false;
                    // The return value is the count and the out parameter is the buffer offset.
                    count = Module.Event.GetStatus(id, out offset);
                    if (count > 0)
                        if (m_dataTransmitted != null)
                        {
                            m_dataTransmitted(this, new BfdDoEventArgs(offset, count));
                        }
                    // If no handler refilled the buffer through SetData, the flag is cleared with
                    // a zero count.
                    if (!m_dataTransedCleared)
                        Module.Event.ClearFlag(id, 0, 0);
                    break;
                case EventId.EvtBufferedDoUnderrun:
                    // The underrun flag is cleared only when a handler is attached.
                    count = Module.Event.GetStatus(id, out offset);
                    if (m_underrun != null)
                    {
                        m_underrun(this, new BfdDoEventArgs(offset, count));
                        Module.Event.ClearFlag(id, 0, 0);
                    }
                    break;
                case EventId.EvtBufferedDoTransStopped:
                    // The offset and count come from the DataTransmitted status, because this
                    // event carries no status of its own here. The Stopped case does the same.
                    count = Module.Event.GetStatus(EventId.EvtBufferedDoDataTransmitted, out offset);
                    if (m_transStopped != null)
                    {
                        m_transStopped(this, new BfdDoEventArgs(offset, count));
                    }
                    break;
                case EventId.EvtBufferedDoStopped:
                    count = Module.Event.GetStatus(EventId.EvtBufferedDoDataTransmitted, out offset);
                    if (m_stopped != null)
                    {
                        m_stopped(this, new BfdDoEventArgs(offset, count));
                    }
                    break;
                case EventId.EvtBufferedDoCacheEmptied:
                    if (m_cacheEmptied != null)
                    {
                        // This event carries no offset or count, so the shared empty arguments are
                        // passed. The flag is cleared only when a handler exists.
                        m_cacheEmptied(this, BfdDoEventArgs.Empty);
                        Module.Event.ClearFlag(id, 0, 0);
                    }
                    break;
            }
        }

        protected bool IsStateRunning()
        {
            // A Running control turns Stopped once the module's stopped-event status is non-zero.
            // Every busy check therefore sees the end of an asynchronous run.
            if (m_ctlState == ControlState.Running && Module.Event.GetStatus(EventId.EvtBufferedDoStopped) != 0)
            {

                m_ctlState = ControlState.Stopped;
            }
            return m_ctlState == ControlState.Running;
        }

        protected bool IsStateReady()
        {
            // Stopped counts as ready, so Start or RunOnce can run again and Prepare returns
            // Success without resending the settings.
            return m_ctlState == ControlState.Ready || m_ctlState == ControlState.Stopped;
        }

        protected bool IsStateIdle()
        {
            return m_ctlState == ControlState.Idle;
        }
        #endregion
    }
}
