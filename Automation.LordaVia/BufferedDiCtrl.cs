/*
 * Wraps a native buffered digital-input control and exposes its settings, acquisition calls and
 * events to managed code. The constructors create the native handle and one event delegate.
 * InitializeControl copies the native scan port, convert clock, trigger and streaming settings
 * into managed data sets, which the lazily built settings wrappers and the serialization methods
 * then use. SerializeControl writes those values under fixed keys, and DeserializeControl reads
 * the same keys back and pushes each group to the native object with SaveTo. Native events reach
 * subscribers through OnNativeEvent, and each event is registered natively only while it has at
 * least one managed handler.
 */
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
		: DioCtrlBase
	{
        /// <summary>
        /// Index of a trigger on the native control; Trigger uses 0 and Trigger1 uses 1, matching
        /// the slots of m_triggersDataSet.
        /// </summary>
        private const int tagTrigger0 = 0;
        private const int tagTrigger1 = 1;
		#region Fields
		
		/// <summary>
		/// Cached streaming flag, filled by InitializeControl and refreshed by the Streaming getter
		/// outside design mode; at design time the getter returns only this cached value.
		/// </summary>
		private bool m_streaming = false;

		//settings wrappers are created lazily; the data sets are created in InitializeControl
		//and hold the design-time values.
		private ScanPort m_scanPort = null;
		private ScanPortDataSet m_scanPortDataSet = null;

		//parameter summaries for: ConvertClock
		private ConvertClock m_cnvtClock = null;
		private ConvertClockDataSet m_cnvtClockDataSet = null;
		
		//parameter summaries for: ScanClock
		private ScanClock m_scanClock = null;

		//parameter summaries for: Trigger
		private Trigger m_trigger = null;
        //parameter summaries for: Trigger1
        private Trigger m_trigger1 = null;
		//two slots: index 0 backs Trigger and index 1 backs Trigger1.
		private TriggerDataSet[] m_triggersDataSet = null;

		// Held in a field so the delegate passed to native code stays alive while it is registered.
		private BfdDiEventDelegate m_nativeDelegate;

		#endregion

		#region Initialization

		/// <summary>
		/// The native control is created before anything else, and the delegate is built once so
		/// that addEventHandler and removeEventHandler pass the same instance to native code.
		/// </summary>
		public BufferedDiCtrl()
		{
			NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedDi);
			m_nativeDelegate = new BfdDiEventDelegate(OnNativeEvent);
		}
		/// <summary>
		/// Same as the parameterless constructor, apart from handing the container to the base
		/// class.
		/// </summary>
		public BufferedDiCtrl(IContainer container)
			: base(container)
		{
			NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedDi);
			m_nativeDelegate = new BfdDiEventDelegate(OnNativeEvent);
		}

		#region protected methods

		/// <summary>
		/// Returns false and leaves every data set null when the base fails or the device lacks
		/// buffered DI; the ScanPort and ConvertClock getters then return null because they check
		/// BufferedDiSupported.
		/// </summary>
		protected override bool InitializeControl()
		{
			if (!base.InitializeControl())
				return false;

			if (!this.Features.BufferedDiSupported)
				return false;
			
			//Fetch user's setting to our data sets.
			// The scan port map length is taken as the device port count.
			m_scanPortDataSet = new ScanPortDataSet(TBufferedDiCtrl.getScanPort(NativeCtrl), this.Features.PortCount);
			m_cnvtClockDataSet = new ConvertClockDataSet(TBufferedDiCtrl.getConvertClock(NativeCtrl));

			// Always two slots, but only the first DiTriggerCount are filled.
			m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_DIO_TRIG_COUNT];
			// With one DI trigger, slot 1 stays null; Trigger1 builds its wrapper only when
			// DiTrigger1Supported is set.
			for (int i = 0; i < this.Features.DiTriggerCount; ++i)
				m_triggersDataSet[i] = new TriggerDataSet(TBufferedDiCtrl.getTrigger(NativeCtrl, i));

			// The native call returns an int, and any nonzero value counts as streaming.
			m_streaming = TBufferedDiCtrl.getStreaming(NativeCtrl) != 0;
			return true;
		}
		/// <summary>
		/// Native resources are released first, then the wrappers and data sets are dropped so the
		/// getters build fresh wrappers after the next initialization, and the base finishes last.
		/// </summary>
		protected override void DeinitializeControl()
		{
			Release();
			m_cnvtClock = null;
			m_cnvtClockDataSet = null;
			m_scanClock = null;
			m_trigger = null;
            m_trigger1 = null;
			m_triggersDataSet = null;
			m_scanPort = null;
			m_scanPortDataSet = null;

			base.DeinitializeControl();
		}
		#region serialization

		/// <summary>
		/// Trigger keys are written only for the triggers the device has, and the second trigger
		/// uses the same names with a "1" suffix.
		/// </summary>
		internal override void SerializeControl(SerializationInfo info, StreamingContext context)
		{
			base.SerializeControl(info, context);
			// Nothing is written for an uninitialized control or a read-only device;
			// DeserializeControl applies the same test so the key sets match.
			if(!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;

			info.AddValue("portStart", m_scanPortDataSet.PortStart);
			info.AddValue("portCount", m_scanPortDataSet.PortCount);
			info.AddValue("sectLength", m_scanPortDataSet.SectionLength);
			info.AddValue("sectCount", m_scanPortDataSet.SectionCount);
			// PortMap is optional; when it is absent, the key is left out.
			if (m_scanPortDataSet.PortMap != null)
				info.AddValue("portMap", m_scanPortDataSet.PortMap);

			info.AddValue("streaming", m_streaming);

			// Enum values are stored as int, and DeserializeControl casts them back to their enum
			// types.
			info.AddValue("cnvtClkSrc", (int)m_cnvtClockDataSet.Source);
			info.AddValue("cnvtClkRate", m_cnvtClockDataSet.Rate);
			// With DiTriggerCount 1, only the five unsuffixed trigger keys are written; with 2,
			// the five "1" keys are written as well.
			if(this.Features.DiTriggerCount > 0)
			{
				info.AddValue("trigSrc", (int)m_triggersDataSet[0].Source);
				info.AddValue("trigEdge", (int)m_triggersDataSet[0].Edge);
				info.AddValue("trigLevel", m_triggersDataSet[0].Level);
				info.AddValue("trigAction", (int)m_triggersDataSet[0].Action);
				info.AddValue("trigDelayPerChan", m_triggersDataSet[0].DelayCount);
                if (this.Features.DiTriggerCount > 1)
                {
                    info.AddValue("trigSrc1", (int)m_triggersDataSet[1].Source);
                    info.AddValue("trigEdge1", (int)m_triggersDataSet[1].Edge);
                    info.AddValue("trigLevel1", m_triggersDataSet[1].Level);
                    info.AddValue("trigAction1", (int)m_triggersDataSet[1].Action);
                    info.AddValue("trigDelayPerChan1", m_triggersDataSet[1].DelayCount);
                }
			}
		}
		/// <summary>
		/// Each group is read into its data set and then written to the native object with SaveTo.
		/// Every key except portMap must be present, because SerializationInfo getters throw
		/// SerializationException for a missing name.
		/// </summary>
		internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
		{
			base.DeserializeControl(info, context);
			if(!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeRead)
				return;
			
			m_scanPortDataSet.PortStart = info.GetInt32("portStart");
			m_scanPortDataSet.PortCount = info.GetInt32("portCount");
			m_scanPortDataSet.SectionLength = info.GetInt32("sectLength");
			m_scanPortDataSet.SectionCount = info.GetInt32("sectCount");
			// When portMap is absent, the exception is caught and PortMap keeps the value
			// InitializeControl read from the native control.
			try {
				m_scanPortDataSet.PortMap = (byte[])info.GetValue("portMap", typeof(byte[]));
			} catch (SerializationException) {}
			m_scanPortDataSet.SaveTo(TBufferedDiCtrl.getScanPort(NativeCtrl));

			m_streaming = info.GetBoolean("streaming");
			// The flag goes to the native control right away, alongside the cached copy.
			TBufferedDiCtrl.setStreaming(NativeCtrl, m_streaming);
			
			m_cnvtClockDataSet.Source = (SignalDrop)info.GetInt32("cnvtClkSrc");
			m_cnvtClockDataSet.Rate = info.GetDouble("cnvtClkRate");
			m_cnvtClockDataSet.SaveTo(TBufferedDiCtrl.getConvertClock(NativeCtrl));
			if(this.Features.DiTriggerCount > 0)
			{
				m_triggersDataSet[0].Source = (SignalDrop)info.GetInt32("trigSrc");
				m_triggersDataSet[0].Edge = (ActiveSignal)info.GetInt32("trigEdge");
				m_triggersDataSet[0].Level = info.GetDouble("trigLevel");
				m_triggersDataSet[0].Action = (TriggerAction)info.GetInt32("trigAction");
				m_triggersDataSet[0].DelayCount = info.GetInt32("trigDelayPerChan");
				m_triggersDataSet[0].SaveTo(TBufferedDiCtrl.getTrigger(NativeCtrl, 0));
                if (this.Features.DiTriggerCount > 1)
                {
                    m_triggersDataSet[1].Source = (SignalDrop)info.GetInt32("trigSrc1");
                    m_triggersDataSet[1].Edge = (ActiveSignal)info.GetInt32("trigEdge1");
                    m_triggersDataSet[1].Level = info.GetDouble("trigLevel1");
                    m_triggersDataSet[1].Action = (TriggerAction)info.GetInt32("trigAction1");
                    m_triggersDataSet[1].DelayCount = info.GetInt32("trigDelayPerChan1");
                    m_triggersDataSet[1].SaveTo(TBufferedDiCtrl.getTrigger(NativeCtrl, 1));
                }
			}
		}
		#endregion
		#endregion

		#endregion
		
		#region BfDI
		
		#region properties and methods

		#region properties
		
		/// <summary>
		/// Pointer to the native data buffer, fetched from native code on each read.
		/// </summary>
		[Browsable(false)]
		public IntPtr Buffer
		{
			get
			{
				return TBufferedDiCtrl.getBuffer(NativeCtrl);
			}
		}
		/// <summary>
		/// Read from native code on each call; GetData uses it as the upper limit on count.
		/// </summary>
		[Browsable(false)]
		public int BufferCapacity
		{
			get
			{
				return TBufferedDiCtrl.getBufferCapacity(NativeCtrl);
			}
		}

		/// <summary>
		/// Hidden from designer code generation; the value is persisted through SerializeControl
		/// under the "streaming" key.
		/// </summary>
		[
		Description("Streaming or not."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)
		]
		public bool Streaming
		{
			get
			{
				if (!Designing)
					m_streaming = TBufferedDiCtrl.getStreaming(NativeCtrl) != 0;
				return m_streaming;
			}
			set
			{
				// A change is refused with ErrorFuncBusy through DaqException.xthrow while an
				// acquisition is running.
				if(IsRunning())
					DaqException.xthrow(ErrorCode.ErrorFuncBusy);
				// The cache is updated as well as the native value, so the design-time getter
				// returns the new setting.
				m_streaming = value;
				TBufferedDiCtrl.setStreaming(NativeCtrl, value);
			}
		}
		[Description("The scan port settings.")]
		public ScanPort ScanPort
		{
			get
			{
				// Built once on first read and shared afterwards; the wrapper works over the same
				// data set and native scan-port object used by serialization.
				if (this.Features.BufferedDiSupported && m_scanPort == null)
					m_scanPort = new ScanPort(this, m_scanPortDataSet, TBufferedDiCtrl.getScanPort(NativeCtrl));
				return m_scanPort;
			}
		}
		[Description("The convert clock settings.")]
		public ConvertClock ConvertClock
		{
			get
			{
				// Same lazy pattern as ScanPort, over the convert-clock data set.
				if (this.Features.BufferedDiSupported && m_cnvtClock == null)
					m_cnvtClock = new ConvertClock(this, m_cnvtClockDataSet, TBufferedDiCtrl.getConvertClock(NativeCtrl));
				return m_cnvtClock;
			}
		}
		/// <summary>
		/// Always null: the native buffered DI control has no scan clock, and its features report
		/// no burst scan.
		/// </summary>
		[Description("The scan clock settings.")]
		public ScanClock ScanClock
		{
			get
			{
				return m_scanClock;
			}
		}
		[Description("The trigger settings.")]
		public Trigger Trigger
		{
			get
			{
				// Gated on DiTriggerSupported and backed by slot 0 of the trigger data sets.
				if (this.Features.DiTriggerSupported && m_trigger == null)
					m_trigger = new Trigger(this, m_triggersDataSet[0], TBufferedDiCtrl.getTrigger(NativeCtrl, tagTrigger0), tagTrigger0);
				return m_trigger;
			}
		}
        [Description("The trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                // Gated on DiTrigger1Supported rather than on DiTriggerCount, and backed by slot
                // 1.
                if (this.Features.DiTrigger1Supported && m_trigger1 == null)
                    m_trigger1 = new Trigger(this, m_triggersDataSet[1], TBufferedDiCtrl.getTrigger(NativeCtrl, tagTrigger1), tagTrigger1);
                return m_trigger1;
            }
        }
		#endregion

		#region basic methods
		/// <summary>
		/// This method and the ones after it up to Release hand the native ErrorCode straight back
		/// without checking it.
		/// </summary>
		public ErrorCode Prepare()
		{
			return TBufferedDiCtrl.Prepare(NativeCtrl);
		}
		public ErrorCode RunOnce()
		{
			return TBufferedDiCtrl.RunOnce(NativeCtrl);
		}
		public ErrorCode Start()
		{
			return TBufferedDiCtrl.Start(NativeCtrl);
		}
		public ErrorCode Stop()
		{
			return TBufferedDiCtrl.Stop(NativeCtrl);
		}
		/// <summary>
		/// Also called by DeinitializeControl before the settings are dropped.
		/// </summary>
		public void Release()
		{
			TBufferedDiCtrl.Release(NativeCtrl);
		}
		/// <summary>
		/// Returns ErrorFuncNotInited while idle and clamps count to the buffer capacity. Example:
		/// with capacity 1024 and count 4096, count becomes 1024; a 2000-byte array is accepted,
		/// and a 512-byte array returns ErrorBufferTooSmall.
		/// </summary>
		public ErrorCode GetData(int count, byte[] portData)
		{
			if(IsIdle())
				return ErrorCode.ErrorFuncNotInited;
			if(count > BufferCapacity)
				count = BufferCapacity;
			// Rejects arrays that are too small before pinning, since the driver writes count
			// bytes into the array.
			if(portData.Length < count)
				return ErrorCode.ErrorBufferTooSmall;

			unsafe
			{
				// One byte per port sample; no wait for data.
				fixed (byte* ptr = portData)
				{
					return TBufferedDiCtrl.GetData(NativeCtrl, count, ptr, 0, null, null, null, null);
				}
			}
		}
		#endregion // basic methods

		#region events

		#region private variables

		#region NativeEvent private variables
		
		/// <summary>
		/// Backing handler lists for the public events; addEventHandler and removeEventHandler
		/// change them by ref and register natively only when a list leaves or enters null.
		/// </summary>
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
			// Each public event maps to its own native event id; DataReady uses
			// EvtBufferedDiDataReady.
			add
			{
				addEventHandler(EventId.EvtBufferedDiDataReady, ref m_dataReady, value);
			}
			remove
			{
				removeEventHandler(EventId.EvtBufferedDiDataReady, ref m_dataReady, value);
			}
		}

		//handles of Overrun:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> Overrun
		{
			add
			{
				addEventHandler(EventId.EvtBufferedDiOverrun, ref m_overrun, value);
			}
			remove
			{
				removeEventHandler(EventId.EvtBufferedDiOverrun, ref m_overrun, value);
			}
		}
		
		//handles of CacheOverflow:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> CacheOverflow
		{
			add
			{
				addEventHandler(EventId.EvtBufferedDiCacheOverflow, ref m_cacheOverflow, value);
			}
			remove
			{
				removeEventHandler(EventId.EvtBufferedDiCacheOverflow, ref m_cacheOverflow, value);
			}
		}

		//handles of Stopped:
		[Category("Buffered DI Events")]
		public event EventHandler<BfdDiEventArgs> Stopped
		{
			add
			{
				addEventHandler(EventId.EvtBufferedDiStopped, ref m_stopped, value);
			}
			remove
			{
				removeEventHandler(EventId.EvtBufferedDiStopped, ref m_stopped, value);
			}
		}

		#endregion

		#endregion // events

		#endregion // events

		#endregion // properties and methods

		#region helper methods

		#region events helper

		/// <summary>
		/// Example: the first DataReady handler finds the list null and registers the native event;
		/// a second handler is only combined into the list, with no native call.
		/// </summary>
		private void addEventHandler(EventId id, ref EventHandler<BfdDiEventArgs> handlers, EventHandler<BfdDiEventArgs> x)
		{
			// The native event is registered only when the first handler is added, so it is never
			// registered twice.
			bool first = (handlers == null);
			handlers += x;
			if (first)
				TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
		}

		/// <summary>
		/// Removing from an empty list returns at once. Removing a handler that was never added
		/// leaves the list non-null, so nothing is unregistered; only the removal that empties the
		/// list unregisters the native event.
		/// </summary>
		private void removeEventHandler(EventId id, ref EventHandler<BfdDiEventArgs> handlers, EventHandler<BfdDiEventArgs> x)
		{
			if (handlers == null)
				return;
			handlers -= x;
			if (handlers == null)
				TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
		}

		/// <summary>
		/// Called from native code with the event id in args. Events are dropped while the control
		/// is idle. Each case copies the handler field into a local before the null test, so an
		/// unsubscribe between the test and the call cannot leave a null to invoke.
		/// </summary>
		private void OnNativeEvent(IntPtr sender, ref TBfdDiEventArgs args, IntPtr userParam)
		{
			if (IsIdle())
				return;

			switch (args.Id)
			{
				#region EvtBufferedDiDataReady
				case EventId.EvtBufferedDiDataReady:
				{
					EventHandler<BfdDiEventArgs> mh = m_dataReady;
					if(mh != null)
						mh(this, new BfdDiEventArgs(args.Offset, args.Count));
					break;
				}
				#endregion

				#region EvtBufferedDiOverrun
				case EventId.EvtBufferedDiOverrun:
				{
					EventHandler<BfdDiEventArgs> mh = m_overrun;
					if(mh != null)
						mh(this, new BfdDiEventArgs(args.Offset, args.Count));
 					break;
				}
				#endregion

				#region EvtBufferedDiStopped
				case EventId.EvtBufferedDiStopped:
				{
					// Stopped handlers receive the offset and count of the last data section.
					EventHandler<BfdDiEventArgs> mh = m_stopped;
					if(mh != null)
						mh(this, new BfdDiEventArgs(args.Offset, args.Count));
 					break;
				}
				#endregion

				#region EvtBufferedDiCacheOverflow
				// Handlers get the shared Empty instance with offset and count 0, not values from
				// args.
				case EventId.EvtBufferedDiCacheOverflow:
				{
					EventHandler<BfdDiEventArgs> mh = m_cacheOverflow;
					if(mh != null)
						mh(this, BfdDiEventArgs.Empty);
					break;
				}
				#endregion
			}
		}

		#endregion // events helper
        #endregion
	}
	#endregion

	#endregion

	#region class BfdDiEventArgs
	/// <summary>
	/// Carries the offset and count of a data section in the buffer. Empty is one shared instance,
	/// so its setters change what every later CacheOverflow handler receives.
	/// </summary>
	public class BfdDiEventArgs : EventArgs
	{
		#region fields
		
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
