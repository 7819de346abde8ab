using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
	#region class BufferedDiCtrl

	[
	DefaultEvent("DataReady"),
	ToolboxItem(false),
	DesignTimeVisible(false),
	Browsable(false),
	EditorBrowsableAttribute(EditorBrowsableState.Never),
	DefaultProperty("SelectedDevice"),
	Designer("Automation.LordaVia.Design.BufferedDiDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0"),
	ToolboxBitmap(typeof(BufferedDiCtrl), "Icon.BufferedDiCtrl.bmp")
	]
	public class BufferedDiCtrl
		: DiCtrlBase, IConvertClock, IScanClock, IScanPort, ITrigger
	{
        private const int tagTrigger0 = 0;
        private const int tagTrigger1 = 1;
		#region Fields
		
		private IntPtr m_dataPtr = IntPtr.Zero;
		private int m_dataBufLen = 0;
		private bool m_streaming = false;

		private bool m_dataReadyCleared = false;

		//member variables of DiCtrlBase/BufferedDi Features
		private ControlState m_ctlState;
		private int m_sectionPerPort;
		private int m_samplesPerPort;
		private int m_portStart;
		private int m_portCount;
		private ScanPort m_scanPort = null;

		//parameter summaries for: ConvertClock
		private int m_cnvtClkSrc;
		private double m_cnvtClkRate;
		private ConvertClock m_cnvtClock = null;
		
		//parameter summaries for: ScanClock
		private int m_scanClkSrc;
		private double m_scanClkRate;
		private int m_scanCount;
		private ScanClock m_scanClock = null;

		//parameter summaries for: Trigger
		private int m_trigSrc;
		private int m_trigEdge;
		private double m_trigLevel;
		private int m_trigAction;
		private int m_trigDelayPerChan;
		private Trigger m_trigger = null;
        //parameter summaries for: Trigger1
        private int m_trigSrc1;
        private int m_trigEdge1;
        private double m_trigLevel1;
        private int m_trigAction1;
        private int m_trigDelayPerChan1;
        private Trigger m_trigger1 = null;

		#endregion

		#region Initialization

		public BufferedDiCtrl()
		{}
		public BufferedDiCtrl(IContainer container)
			: base(container)
		{}

		#region protected methods

		protected override AccessMode[] SptedModes()
		{
			return new AccessMode[] { AccessMode.ModeWrite, AccessMode.ModeWriteWithReset };
		}
		protected override bool IsSuitable(LordaViaModule module)
		{
			return (base.IsSuitable(module)
				&& module.Property.GetLength(PropertyId.CFG_FeatureDiConvertClockSources) != 0);
		}
		protected override bool InitializeControl()
		{
			if (!base.InitializeControl())
				return false;

			if (!this.Features.BufferedDiSupported)
				return false;
			
			//Fetch user's setting to our member variables.
			Module.Property.Get(PropertyId.CFG_DiScanPortStart, out m_portStart);
			Module.Property.Get(PropertyId.CFG_DiScanPortCount, out m_portCount);
			Module.Property.Get(PropertyId.CFG_DiSectionDataCount, out m_sectionPerPort);
			// The driver reports a total section size; it is split per port. When the port count
			// is zero the total is kept as it is.
			if (m_portCount != 0)
				m_sectionPerPort /= m_portCount;
			// The buffer holds two sections per port, with 1024 samples per port as the fallback
			// when no section size is configured.
			m_samplesPerPort = m_sectionPerPort * 2;
			if (m_samplesPerPort == 0)
				m_samplesPerPort = 1024;
			
			Module.Property.Get(PropertyId.CFG_DiConvertClockSource, out m_cnvtClkSrc);
			Module.Property.Get(PropertyId.CFG_DiConvertClockRatePerPort, out m_cnvtClkRate);

			if (this.Features.BurstScanSupported)
			{
				Module.Property.Get(PropertyId.CFG_DiScanClockSource, out m_scanClkSrc);
				Module.Property.Get(PropertyId.CFG_DiScanClockRate, out m_scanClkRate);
				Module.Property.Get(PropertyId.CFG_DiScanCount, out m_scanCount);
			}
			
			if(this.Features.TriggerSupported)
			{
				Module.Property.Get(PropertyId.CFG_DiTriggerSource, out m_trigSrc);
				Module.Property.Get(PropertyId.CFG_DiTriggerSourceEdge, out m_trigEdge);
				Module.Property.Get(PropertyId.CFG_DiTriggerSourceLevel, out m_trigLevel);
				Module.Property.Get(PropertyId.CFG_DiTriggerAction, out m_trigAction);
				Module.Property.Get(PropertyId.CFG_DiTriggerDelayCount, out m_trigDelayPerChan);
				// In Item sampling mode the driver's delay count covers all ports, so it is stored
				// per port; Prepare multiplies it back.
				if (m_portCount != 0 && this.Features.SamplingMethod == Automation.LordaVia.SamplingMethod.Item)
					m_trigDelayPerChan /= m_portCount;

                if (this.Features.Trigger1Supported)
                {
                    Module.Property.Get(PropertyId.CFG_DiTriggerSource1, out m_trigSrc1);
                    Module.Property.Get(PropertyId.CFG_DiTriggerSourceEdge1, out m_trigEdge1);
                    Module.Property.Get(PropertyId.CFG_DiTriggerSourceLevel1, out m_trigLevel1);
                    Module.Property.Get(PropertyId.CFG_DiTriggerAction1, out m_trigAction1);
                    Module.Property.Get(PropertyId.CFG_DiTriggerDelayCount1, out m_trigDelayPerChan1);
                    if (m_portCount != 0 && this.Features.SamplingMethod == Automation.LordaVia.SamplingMethod.Item)
                        m_trigDelayPerChan1 /= m_portCount;
                }
			}
			
			// Native events are registered again only for C# events that already have subscribers,
			// so handlers attached before initialization start receiving events.
			if (m_cacheOverflow != null)
				RegisterNativeEvent(EventId.EvtBufferedDiCacheOverflow, new NativeEventHandler(OnNativeEvents));
			if (m_overrun != null)
				RegisterNativeEvent(EventId.EvtBufferedDiOverrun, new NativeEventHandler(OnNativeEvents));
			if (m_stopped != null)
				RegisterNativeEvent(EventId.EvtBufferedDiStopped, new NativeEventHandler(OnNativeEvents));
			if (m_dataReady != null)
				RegisterNativeEvent(EventId.EvtBufferedDiDataReady, new NativeEventHandler(OnNativeEvents));

			return true;
		}
		protected override void DeinitializeControl()
		{
			if (m_dataReady != null)
				UnregisterNativeEvent(EventId.EvtBufferedDiDataReady, new NativeEventHandler(OnNativeEvents));
			if (m_overrun != null)
				UnregisterNativeEvent(EventId.EvtBufferedDiOverrun, new NativeEventHandler(OnNativeEvents));
			if (m_cacheOverflow != null)
				UnregisterNativeEvent(EventId.EvtBufferedDiCacheOverflow, new NativeEventHandler(OnNativeEvents));
			if (m_stopped != null)
				UnregisterNativeEvent(EventId.EvtBufferedDiStopped, new NativeEventHandler(OnNativeEvents));
			
			// Frees the driver buffer before the cached settings objects are dropped and the base
			// teardown runs.
			Release();
			m_cnvtClock = null;
			m_scanClock = null;
			m_trigger = null;
            m_trigger1 = null;
			m_scanPort = null;

			base.DeinitializeControl();
		}
		#region serialization

		internal override void SerializeControl(SerializationInfo info, StreamingContext context)
		{
			base.SerializeControl(info, context);
			// Nothing is written for an uninitialized control or a device in ModeNoneed;
			// DeserializeControl applies the same test so the key sets match.
			if(!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeNoneed)
				return;

			info.AddValue("samplesPerPort", m_samplesPerPort);
			info.AddValue("sectionPerPort", m_sectionPerPort);
			info.AddValue("portStart", m_portStart);
			info.AddValue("portCount", m_portCount);

			info.AddValue("streaming", m_streaming);

			info.AddValue("cnvtClkSrc", m_cnvtClkSrc);
			info.AddValue("cnvtClkRate", m_cnvtClkRate);
			// Optional groups are written only when the feature exists; the reader must use the
			// same feature checks or GetInt32 throws for missing keys.
			if (this.Features.BurstScanSupported)
			{
				info.AddValue("scanClkSrc", m_scanClkSrc);
				info.AddValue("scanClkRate", m_scanClkRate);
				info.AddValue("scanCount", m_scanCount);
			}
			if(this.Features.TriggerSupported)
			{
				info.AddValue("trigSrc", m_trigSrc);
				info.AddValue("trigEdge", m_trigEdge);
				info.AddValue("trigLevel", m_trigLevel);
				info.AddValue("trigAction", m_trigAction);
				info.AddValue("trigDelayPerChan", m_trigDelayPerChan);
                if (this.Features.Trigger1Supported)
                {
                    info.AddValue("trigSrc1", m_trigSrc1);
                    info.AddValue("trigEdge1", m_trigEdge1);
                    info.AddValue("trigLevel1", m_trigLevel1);
                    info.AddValue("trigAction1", m_trigAction1);
                    info.AddValue("trigDelayPerChan1", m_trigDelayPerChan1);
                }
			}
		}
		internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
		{
			base.DeserializeControl(info, context);
			if(!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeNoneed)
				return;
			
			m_samplesPerPort = info.GetInt32("samplesPerPort");
			m_sectionPerPort = info.GetInt32("sectionPerPort");
			m_portStart = info.GetInt32("portStart");
			m_portCount = info.GetInt32("portCount");

			m_streaming = info.GetBoolean("streaming");
			
			m_cnvtClkSrc = info.GetInt32("cnvtClkSrc");
			m_cnvtClkRate = info.GetDouble("cnvtClkRate");
			if (this.Features.BurstScanSupported)
			{
				m_scanClkSrc = info.GetInt32("scanClkSrc");
				m_scanClkRate = info.GetDouble("scanClkRate");
				m_scanCount = info.GetInt32("scanCount");
			}
			if(this.Features.TriggerSupported)
			{
				m_trigSrc = info.GetInt32("trigSrc");
				m_trigEdge = info.GetInt32("trigEdge");
				m_trigLevel = info.GetDouble("trigLevel");
				m_trigAction = info.GetInt32("trigAction");
				m_trigDelayPerChan = info.GetInt32("trigDelayPerChan");
                if (this.Features.Trigger1Supported)
                {
                    m_trigSrc1 = info.GetInt32("trigSrc1");
                    m_trigEdge1 = info.GetInt32("trigEdge1");
                    m_trigLevel1 = info.GetDouble("trigLevel1");
                    m_trigAction1 = info.GetInt32("trigAction1");
                    m_trigDelayPerChan1 = info.GetInt32("trigDelayPerChan1");
                }
			}
		}
		#endregion
		#endregion

		#endregion
		
		#region BfDI
		
		#region properties and methods

		#region properties
		
		[Browsable(false)]
		public IntPtr Buffer
		{
			get
			{
				return m_dataPtr;
			}
		}
		[Browsable(false)]
		public int BufferCapacity
		{
			get
			{
				// This value is computed from the current settings and can differ from the length
				// of the buffer allocated by the last Prepare until Prepare runs again.
				return m_samplesPerPort * m_portCount;
			}
		}
		[Browsable(false)]
		public ControlState State
		{
			get
			{
				// Called for its side effect of moving a finished run from Running to Stopped.
				IsStateRunning();
				return m_ctlState;
			}
		}

		[
		Description("Streaming or not."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)
		]
		public bool Streaming
		{
			get
			{
				return m_streaming;
			}
			set
			{
				if(IsStateRunning())
					throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
				m_streaming = value;
			}
		}
		[Description("The scan port settings.")]
		public ScanPort ScanPort
		{
			get
			{
				if (this.Features.BufferedDiSupported && m_scanPort == null)
					m_scanPort = new ScanPort(this);
				return m_scanPort;
			}
		}
		[Description("The convert clock settings.")]
		public ConvertClock ConvertClock
		{
			get
			{
				if (this.Features.BufferedDiSupported && m_cnvtClock == null)
					m_cnvtClock = new ConvertClock(this);
				return m_cnvtClock;
			}
		}
		[Description("The scan clock settings.")]
		public ScanClock ScanClock
		{
			get
			{
				if (this.Features.BurstScanSupported && m_scanClock == null)
					m_scanClock = new ScanClock(this);
				return m_scanClock;
			}
		}
		[Description("The trigger settings.")]
		public Trigger Trigger
		{
			get
			{
				if (this.Features.TriggerSupported && m_trigger == null)
					m_trigger = new Trigger(this, tagTrigger0);
				return m_trigger;
			}
		}
        [Description("The trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                if (this.Features.Trigger1Supported && m_trigger1 == null)
                    m_trigger1 = new Trigger(this, tagTrigger1);
                return m_trigger1;
            }
        }
		#endregion

		#region basic methods
		public ErrorCode Prepare()
		{
			//check control state
			ErrorCode errorCode;
			if (IsStateRunning())
				return ErrorCode.ErrorFuncBusy;
			// Ready or Stopped means the driver already holds these settings and a buffer, so
			// nothing is sent again. Every setter resets the state to Idle, which forces a full
			// Prepare.
			if (IsStateReady())
				return ErrorCode.Success;
		    
			//Let the driver know our settings.
			this.Module.Property.Set(PropertyId.CFG_DiSectionDataCount, m_sectionPerPort * m_portCount);
			this.Module.Property.Set(PropertyId.CFG_DiScanPortStart, m_portStart);
			this.Module.Property.Set(PropertyId.CFG_DiScanPortCount, m_portCount);
			this.Module.Property.Set(PropertyId.CFG_DiConvertClockSource, m_cnvtClkSrc);
			this.Module.Property.Set(PropertyId.CFG_DiConvertClockRatePerPort, m_cnvtClkRate);
			if (this.Features.BurstScanSupported)
			{
				this.Module.Property.Set(PropertyId.CFG_DiScanClockSource, m_scanClkSrc);
				this.Module.Property.Set(PropertyId.CFG_DiScanClockRate, m_scanClkRate);
				this.Module.Property.Set(PropertyId.CFG_DiScanCount, m_scanCount);
			}
			if(this.Features.TriggerSupported)
			{
				this.Module.Property.Set(PropertyId.CFG_DiTriggerSource, m_trigSrc);
				this.Module.Property.Set(PropertyId.CFG_DiTriggerSourceEdge, m_trigEdge);
				this.Module.Property.Set(PropertyId.CFG_DiTriggerSourceLevel, m_trigLevel);
				this.Module.Property.Set(PropertyId.CFG_DiTriggerAction, m_trigAction);
				if (this.Features.SamplingMethod == Automation.LordaVia.SamplingMethod.Item)
					this.Module.Property.Set(PropertyId.CFG_DiTriggerDelayCount, m_trigDelayPerChan * m_portCount);
				else
					this.Module.Property.Set(PropertyId.CFG_DiTriggerDelayCount, m_trigDelayPerChan);
                if (this.Features.Trigger1Supported)
                {
                    this.Module.Property.Set(PropertyId.CFG_DiTriggerSource1, m_trigSrc1);
                    this.Module.Property.Set(PropertyId.CFG_DiTriggerSourceEdge1, m_trigEdge1);
                    this.Module.Property.Set(PropertyId.CFG_DiTriggerSourceLevel1, m_trigLevel1);
                    this.Module.Property.Set(PropertyId.CFG_DiTriggerAction1, m_trigAction1);
                    if (this.Features.SamplingMethod == Automation.LordaVia.SamplingMethod.Item)
                        this.Module.Property.Set(PropertyId.CFG_DiTriggerDelayCount1, m_trigDelayPerChan1 * m_portCount);
                    else
                        this.Module.Property.Set(PropertyId.CFG_DiTriggerDelayCount1, m_trigDelayPerChan1);
                }
			}

			//Fetch actual settings!
			this.Module.Property.Get(PropertyId.CFG_DiScanPortStart, out m_portStart);
			this.Module.Property.Get(PropertyId.CFG_DiScanPortCount, out m_portCount);
			this.Module.Property.Get(PropertyId.CFG_DiConvertClockRatePerPort, out m_cnvtClkRate);
			this.Module.Property.Get(PropertyId.CFG_ScanClockRate, out m_scanClkRate);
			this.Module.Property.Get(PropertyId.CFG_TriggerSourceLevel, out m_trigLevel);
			this.Module.Property.Get(PropertyId.CFG_TriggerSourceLevel1, out m_trigLevel1);
			this.Module.Property.Get(PropertyId.CFG_TriggerDelayCount, out m_trigDelayPerChan);
			this.Module.Property.Get(PropertyId.CFG_TriggerDelayCount1, out m_trigDelayPerChan1);
			// In Item sampling mode the driver counts the delay across all ports, so it is stored
			// per port and multiplied back by the port count in the Set calls above.
			if (this.Features.SamplingMethod == Automation.LordaVia.SamplingMethod.Item)
			{
				// Assumes m_portCount is nonzero here, unlike InitializeControl, which guards this
				// division.
				m_trigDelayPerChan /= m_portCount;
				m_trigDelayPerChan1 /= m_portCount;
			}
			// One byte per port sample. Example: 1024 samples per port times 2 ports gives a
			// 2048-byte buffer.
			m_dataBufLen = m_samplesPerPort * m_portCount;

			errorCode = ((LordaViaDio)Module).BfdDiPrepare(m_dataBufLen, out m_dataPtr);

			// A failed prepare leaves the control Idle, so GetData returns ErrorFuncNotInited and
			// native events are ignored.
			m_ctlState = (errorCode == ErrorCode.Success) ? ControlState.Ready : ControlState.Idle;

			return errorCode;
		}
		public ErrorCode RunOnce()
		{
			return StartBfdDi(false, false);
		}
		public ErrorCode Start()
		{
			return StartBfdDi(m_streaming, true);
		}
		public ErrorCode Stop()
		{
			ErrorCode errorCode = ErrorCode.Success;
			if (!IsStateIdle())
			{
				// Set to Stopped before the driver call, so the state changes even if BfdDiStop
				// fails.
				m_ctlState = ControlState.Stopped;
				errorCode = ((LordaViaDio)Module).BfdDiStop();
			}
			return errorCode;
		}
		public void Release()
		{
			// Only a control that is not Idle holds a driver buffer, so calling Release twice is
			// harmless.
			if (!IsStateIdle())
			{
				m_ctlState = ControlState.Idle;
				// The pointer is cleared so that Buffer no longer exposes memory the driver is
				// about to free.
				m_dataPtr = IntPtr.Zero;
				m_dataBufLen = 0;
				((LordaViaDio)Module).BfdDiRelease();
			}
		}
		public ErrorCode GetData(int count, byte[] portData)
		{
			if(IsStateIdle())
				return ErrorCode.ErrorFuncNotInited;
			// Requests larger than the buffer are clipped to the whole buffer.
			if(count > m_dataBufLen)
				count = m_dataBufLen;
			// Rejects arrays that are too small before pinning. An empty array with count 0 would
			// still fail at &portData[0].
			if(portData.Length < count)
				return ErrorCode.ErrorBufferTooSmall;

			int offset;
			Module.Event.GetStatus(EventId.EvtBufferedDiDataReady, out offset);
			
			unsafe
			{
				// Copies may wrap: the first block runs from the driver's current offset to the
				// end of the ring buffer, and the rest comes from its start. Example: 1000-byte
				// buffer, offset 900, count 250 gives 100 bytes from offset 900 and then 150 from
				// offset 0.
				int copyCount = Math.Min(count, m_dataBufLen - offset);

				fixed (byte* ptr = &portData[0])
				{
					OsApi.CopyMemory(
						ptr,
						(byte*)(void*)m_dataPtr + offset,
						copyCount);
				}
				if (count > copyCount)
				{
					fixed (byte* ptr = &portData[copyCount])
					{
						OsApi.CopyMemory(
							ptr,
							(void*)m_dataPtr,
							count - copyCount);
					}
				}
			}
			
			// Marks the flag as already cleared, so the DataReady dispatch in OnNativeEvents does
			// not clear it a second time with a count of zero once the handler returns.
			m_dataReadyCleared = true;
			// Clears DataReady while passing the number of bytes consumed, so the driver can move
			// past the data just read.
			Module.Event.ClearFlag(EventId.EvtBufferedDiDataReady, count, 0);
			
			return ErrorCode.Success;
		}
		#endregion // basic methods

		#region events

		#region private variables

		#region NativeEvent private variables
		
		protected event EventHandler<BfdDiEventArgs> m_dataReady = null;
		protected event EventHandler<BfdDiEventArgs> m_overrun = null;
		protected event EventHandler<BfdDiEventArgs> m_cacheOverflow = null;
		protected event EventHandler<BfdDiEventArgs> m_stopped = null;

		#endregion // NativeEvent private variables

		#endregion // private variables

		#region events

		#region  NativeEvent defines

		//handles of DataReady:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> DataReady
		{
			add
			{
				m_dataReady += value;
				RegisterNativeEvent(EventId.EvtBufferedDiDataReady, new NativeEventHandler(OnNativeEvents));
			}
			remove
			{
				m_dataReady -= value;
				UnregisterNativeEvent(EventId.EvtBufferedDiDataReady, new NativeEventHandler(OnNativeEvents));
			}
		}

		//handles of Overrun:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> Overrun
		{
			add
			{
				m_overrun += value;
				RegisterNativeEvent(EventId.EvtBufferedDiOverrun, new NativeEventHandler(OnNativeEvents));
			}
			remove
			{
				m_overrun -= value;
				UnregisterNativeEvent(EventId.EvtBufferedDiOverrun, new NativeEventHandler(OnNativeEvents));
			}
		}
		
		//handles of CacheOverflow:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> CacheOverflow
		{
			add
			{
				m_cacheOverflow += value;
				RegisterNativeEvent(EventId.EvtBufferedDiCacheOverflow, new NativeEventHandler(OnNativeEvents));
			}
			remove
			{
				m_cacheOverflow -= value;
				UnregisterNativeEvent(EventId.EvtBufferedDiCacheOverflow, new NativeEventHandler(OnNativeEvents));
			}
		}

		//handles of Stopped:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> Stopped
		{
			add
			{
				m_stopped += value;
				RegisterNativeEvent(EventId.EvtBufferedDiStopped, new NativeEventHandler(OnNativeEvents));
			}
			remove
			{
				m_stopped -= value;
				UnregisterNativeEvent(EventId.EvtBufferedDiStopped, new NativeEventHandler(OnNativeEvents));
			}
		}

		#endregion

		#endregion // events

		#endregion // events

		#endregion // properties and methods

		#region interfaces

		SignalDrop[] IConvertClock.getSptedSources()
		{
			return this.Features.ConvertClockSources;
		}
		SignalDrop IConvertClock.getSource()
		{
			return (SignalDrop)m_cnvtClkSrc;
		}
		void IConvertClock.setSource(SignalDrop value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			if(Array.IndexOf(this.Features.ConvertClockSources, value) == -1)
				throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

			m_cnvtClkSrc = (int)value;
			// Any settings change drops the state to Idle, so the next Prepare or Start resends
			// everything to the driver.
			m_ctlState = ControlState.Idle;
		}
		double IConvertClock.getRate()
		{
			return m_cnvtClkRate;
		}
		void IConvertClock.setRate(double value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			m_cnvtClkRate = value;
			m_ctlState = ControlState.Idle;
		}

		SignalDrop[] IScanClock.getSptedSources()
		{
			return this.Features.ScanClockSources;
		}
		SignalDrop IScanClock.getSource()
		{
			return (SignalDrop)m_scanClkSrc;
		}
		void IScanClock.setSource(SignalDrop value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			if(Array.IndexOf(this.Features.ScanClockSources, value) == -1)
				throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
			
			m_scanClkSrc = (int)value;
			m_ctlState = ControlState.Idle;
		}
		double IScanClock.getRate()
		{
			return m_scanClkRate;
		}
		void IScanClock.setRate(double value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			m_scanClkRate = value;
			m_ctlState = ControlState.Idle;
		}
		int IScanClock.getScanCount()
		{
			return m_scanCount;
		}
		void IScanClock.setScanCount(int value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			m_scanCount = value;
			m_ctlState = ControlState.Idle;
		}

		int[] IScanPort.getSptedStarts()
		{
			int portCount = m_features.PortCount;
			int[] rt = new int[portCount];
			for (int i = 0; i < rt.Length; ++i)
				rt[i] = i;
			return rt;
		}
		int IScanPort.getStart()
		{
			return m_portStart;
		}
		/// <summary>
		/// Out-of-range values are clamped into 0 to PortCount-1 instead of being rejected.
		/// </summary>
		void IScanPort.setStart(int value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			if (value < 0)
				value = 0;
			else if (value >= this.Features.PortCount)
				value = this.Features.PortCount - 1;
			m_portStart = value;
			m_ctlState = ControlState.Idle;
		}
		int[] IScanPort.getSptedCounts()
		{
			int portCount = m_features.PortCount;
			int[] rt = new int[portCount];
			for (int i = 0; i < rt.Length; ++i)
				rt[i] = i+1;
			return rt;
		}
		int IScanPort.getCount()
		{
			return m_portCount;
		}
		void IScanPort.setCount(int value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			// The count is clamped into 1 to PortCount, so it never becomes zero through this
			// setter.
			if (value < 1)
				value = 1;
			else if (value > this.Features.PortCount)
				value = this.Features.PortCount;
			m_portCount = value;
			m_ctlState = ControlState.Idle;
		}
		int IScanPort.getSamples()
		{
			return m_samplesPerPort;
		}
		void IScanPort.setSamples(int value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			m_samplesPerPort = value;
			m_ctlState = ControlState.Idle;
		}
		int IScanPort.getInterval()
		{
			return m_sectionPerPort;
		}
		void IScanPort.setInterval(int value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			m_sectionPerPort = value;
			m_ctlState = ControlState.Idle;
		}

		SignalDrop[] ITrigger.getSptedSources(int tag)
		{
			return this.Features.TriggerSources;
		}
		SignalDrop ITrigger.getSource(int tag)
		{
			// Any tag other than tagTrigger1 selects trigger 0.
			return (SignalDrop)(tag == tagTrigger1 ? m_trigSrc1 : m_trigSrc);
		}
		void ITrigger.setSource(int tag, SignalDrop value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			if(Array.IndexOf(this.Features.TriggerSources, value) == -1)
				throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
			
			if (tag == tagTrigger1)
				m_trigSrc1 = (int)value;
			else
				m_trigSrc = (int)value;
			m_ctlState = ControlState.Idle;
		}
		ActiveSignal ITrigger.getEdge(int tag)
		{
			return (ActiveSignal)(tag == tagTrigger1 ? m_trigEdge1 : m_trigEdge);
		}
		void ITrigger.setEdge(int tag, ActiveSignal value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			if (tag == tagTrigger1)
				m_trigEdge1 = (int)value;
			else
				m_trigEdge = (int)value;
			m_ctlState = ControlState.Idle;
		}
		double ITrigger.getLevel(int tag)
		{
			return tag == tagTrigger1 ? m_trigLevel1 : m_trigLevel;
		}
		void ITrigger.setLevel(int tag, double value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			if (tag == tagTrigger1)
				m_trigLevel1 = value;
			else
				m_trigLevel = value;
			m_ctlState = ControlState.Idle;
		}
		TriggerAction[] ITrigger.getSptedActions(int tag)
		{
			return this.Features.TriggerActions;
		}
		TriggerAction ITrigger.getAction(int tag)
		{
			return (TriggerAction)(tag == tagTrigger1 ? m_trigAction1 : m_trigAction);
		}
		void ITrigger.setAction(int tag, TriggerAction value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			if(Array.IndexOf(this.Features.TriggerActions, value) == -1)
				throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
			
			if (tag == tagTrigger1)
				m_trigAction1 = (int)value;
			else
				m_trigAction = (int)value;
			m_ctlState = ControlState.Idle;
		}
		int ITrigger.getDelayCount(int tag)
		{
			return tag == tagTrigger1 ? m_trigDelayPerChan1 : m_trigDelayPerChan;
		}
		void ITrigger.setDelayCount(int tag, int value)
		{
			if(IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			
			if (tag == tagTrigger1)
				m_trigDelayPerChan1 = value;
			else
				m_trigDelayPerChan = value;
			m_ctlState = ControlState.Idle;
		}
		#endregion // interfaces

		#region helper methods

		#region events helper

		private void OnNativeEvents(EventId id)
		{
			// Events that arrive after Release, or before any Prepare, are ignored because no
			// driver buffer exists then.
			if (IsStateIdle())
				return;

			int status, offset;
			switch (id)
			{
				#region EvtBufferedDiDataReady
				case EventId.EvtBufferedDiDataReady:
				{
					// Reset before invoking handlers; a handler that calls GetData sets it to
					// true, so the flag is cleared only once, by GetData or by the check below.
					m_dataReadyCleared = false;
					status = this.Module.Event.GetStatus(id, out offset);
					if(status > 0)
					{
						EventHandler<BfdDiEventArgs> mh = m_dataReady;
						if(mh != null)
							mh(this, new BfdDiEventArgs(offset, status));
					}
					// If no handler read data, the flag is still cleared here, with a count of
					// zero, before returning.
					if(!m_dataReadyCleared)
						this.Module.Event.ClearFlag(id, 0, 0);
					break;
				}
				#endregion

				#region EvtBufferedDiOverrun
				case EventId.EvtBufferedDiOverrun:
				{
					status = this.Module.Event.GetStatus(id, out offset);
					EventHandler<BfdDiEventArgs> mh = m_overrun;
					if(mh != null)
					{
						mh(this, new BfdDiEventArgs(offset, status));
						// The flag is cleared only when a handler exists; with no subscriber the
						// overrun stays flagged.
						this.Module.Event.ClearFlag(id, 0, 0);
					}
 					break;
				}
				#endregion

				#region EvtBufferedDiStopped
				case EventId.EvtBufferedDiStopped:
				{
					// Reads the DataReady status, not the Stopped status, so Stopped handlers
					// receive the offset and count of the last data section.
					status = this.Module.Event.GetStatus(EventId.EvtBufferedDiDataReady, out offset);
					EventHandler<BfdDiEventArgs> mh = m_stopped;
					if(mh != null)
						mh(this, new BfdDiEventArgs(offset, status));
 					break;
				}
				#endregion

				#region EvtBufferedDiCacheOverflow
				case EventId.EvtBufferedDiCacheOverflow:
				{
					EventHandler<BfdDiEventArgs> mh = m_cacheOverflow;
					if(mh != null)
					{
						mh(this, BfdDiEventArgs.Empty);
						// As with Overrun, the flag is cleared only when a subscriber was invoked.
						this.Module.Event.ClearFlag(id, 0, 0);
					}
					break;
				}
				#endregion
			}
		}

		#endregion // events helper

		protected bool IsStateRunning()
		{
			// Running is switched to Stopped lazily, whenever state is queried and the driver's
			// Stopped event status is nonzero, so State and the setters see a finished capture
			// without any handler being subscribed.
			if (m_ctlState == ControlState.Running
				&& Module.Event.GetStatus(EventId.EvtBufferedDiStopped) != 0)
			{
				m_ctlState = ControlState.Stopped;
			}
			return m_ctlState == ControlState.Running;
		}
		protected bool IsStateReady()
		{
			return m_ctlState == ControlState.Ready || m_ctlState == ControlState.Stopped;
		}
		protected bool IsStateIdle()
		{
			return m_ctlState == ControlState.Idle;
		}

		#region operation helper

		protected ErrorCode StartBfdDi(bool streaming, bool async)
		{
			ErrorCode errorCode = Prepare();
			if(errorCode != ErrorCode.Success)
				return errorCode;
			
			// Streaming is always asynchronous, so the async argument is overridden.
			if (streaming)
			{
				async = true;
				errorCode = ((LordaViaDio)Module).BfdDiRun();
			}
			else
			{
				errorCode = ((LordaViaDio)Module).BfdDiRunOnce(async);
			}
			// A synchronous RunOnce never enters Running; the state stays Ready from Prepare.
			if (async && errorCode == ErrorCode.Success)
			{
				m_ctlState = ControlState.Running;
			}

			return errorCode;
		}
		#endregion
        #endregion
	}
	#endregion

	#endregion

	#region class BfdDiEventArgs
	public class BfdDiEventArgs : EventArgs
	{
		#region fields
		
		/// <summary>
		/// Shared instance used for CacheOverflow events; its properties are settable, so a handler
		/// that changes it affects later events.
		/// </summary>
		public static readonly BfdDiEventArgs Empty = new BfdDiEventArgs(0, 0);

		private int m_offset;
		private int m_count;

		#endregion

		#region constructors

		public BfdDiEventArgs(int offset, int count)
		{
			m_offset = offset;
			m_count = count;
		}
		#endregion

		#region properties
		
		public int Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				m_offset = value;
			}
		}
		public int Count
		{
			get
			{
				return m_count;
			}
			set
			{
				m_count = value;
			}
		}
		
		#endregion
	}

	#endregion
}
