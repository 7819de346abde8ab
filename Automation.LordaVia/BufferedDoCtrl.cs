/*
 * Wraps a native buffered digital-output control and keeps managed copies of its scan port,
 * convert clock and trigger settings. Each constructor creates the native object. Once
 * InitializeControl succeeds, it loads data sets that the lazily built ScanPort, ConvertClock,
 * Trigger and Trigger1 wrappers share with the native handles. Prepare, RunOnce, Start, Stop,
 * Release and SetData forward straight to the native control. The five events register one shared
 * native callback per event id only while their managed list is non-empty, and OnNativeEvent
 * routes each native event back to the matching list.
 */
using System;

namespace Automation.LordaVia
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    #region BufferedDoCtrl class
    // The BfdDoCtrl in the LordaVia contains the feature of the synchronous Digital Output.
    [
    ToolboxItem(true),
    DefaultProperty("SelectedDevice"),
    DefaultEvent("DataTransmitted"),
    DesignTimeVisible(true),
    ToolboxBitmap(typeof(BufferedDoCtrl), "Icon.BufferedDoCtrl.bmp"),
    Designer("Automation.LordaVia.Design.BufferedDoDesigner," + DaqDesignAssembly.Name)
    ]
    public class BufferedDoCtrl : DioCtrlBase
    {
        /// <summary>
        /// Each wrapper is built on first property access from the data set present at that moment,
        /// and stays cached until DeinitializeControl clears it.
        /// </summary>
        private ScanPort       m_scanPort = null;
        private ScanPortDataSet m_scanPortDataSet = null;
        private ConvertClock   m_convertClock = null;
        private ConvertClockDataSet m_convertClockDataSet = null;

        /// <summary>
        /// Index 0 backs Trigger and index 1 backs Trigger1; both arrays are MAX_DIO_TRIG_COUNT
        /// long.
        /// </summary>
        private Trigger[] m_triggers = null;
        private TriggerDataSet[] m_triggersDataSet = null;

        /// <summary>
        /// One delegate instance serves every event id, so the same reference given to the native
        /// addEventHandler is later given to removeEventHandler.
        /// </summary>
        private BfdDoEventDelegate m_nativeDelegate;

        /// <summary>
        /// Constructor of BufferedDoCtrl
        /// </summary>
        public BufferedDoCtrl()
            : base()
        {
            // The native object is created first because every property and method below passes
            // NativeCtrl to the native API.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedDo);
            m_nativeDelegate = new BfdDoEventDelegate(OnNativeEvent);
            return;
        }

        /// <summary>
        /// Constructor of BufferedDoCtrl with an incorporating container
        /// </summary>
        /// <param name="container">A component that may contain BufferedDoCtrl</param>
        public BufferedDoCtrl(IContainer container)
            : base(container)
        {
            // Same setup as the parameterless constructor; the container goes to the base class.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedDo);
            m_nativeDelegate = new BfdDoEventDelegate(OnNativeEvent);
            return;
        }
        
  
        #region public propeties 
        /// <summary>
        /// Gets the buffer which transfer data to device from.
        /// </summary>
        [Browsable(false)]
        public IntPtr Buffer
        {
            // Read from the native control on every access, with no managed cache.
            get { return TBufferedDoCtrl.getBuffer(NativeCtrl); }
        }

        /// <summary>
        /// Gets the capacity of the actually used buffer.
        /// </summary>
        [Browsable(false)]
        public int BufferCapacity
        {
            // Also read from the native control each time, so it follows whatever buffer the
            // driver currently holds.
            get { return TBufferedDoCtrl.getBufferCapacity(NativeCtrl); }
        }


        #region public class properties
        /// <summary>
        /// Gets the scan port which used to the buffered DO
        /// </summary>
        [Description("scan port settings.")]
        public ScanPort  ScanPort
        {
            get 
            {
                // Returns null when buffered DO is unsupported; otherwise the wrapper is created
                // once, binding the current m_scanPortDataSet to the native scan port.
                if (Features.BufferedDoSupported && m_scanPort == null) {
                    m_scanPort = new ScanPort(
                        this, m_scanPortDataSet, TBufferedDoCtrl.getScanPort(NativeCtrl));
                }
                return m_scanPort; 
            }
        }

        /// <summary>
        /// Gets the Convert Clock used to control the conversion frequency for the DO
        /// </summary>
        [Description("Convert clock settings.")]
        public ConvertClock ConvertClock
        {
            get 
            {
                // Same lazy pattern as ScanPort, pairing the convert clock data set with the
                // native convert clock.
                if (Features.BufferedDoSupported && m_convertClock == null) {
                    m_convertClock = new ConvertClock(
                        this, m_convertClockDataSet, TBufferedDoCtrl.getConvertClock(NativeCtrl));
                }
                return m_convertClock; 
            }
        }

        [Description("Trigger settings.")]
        public Trigger Trigger
        {
            get
            {
                // The array is created on demand so that Trigger and Trigger1 work in either
                // access order.
                if (m_triggers == null) {
                    m_triggers = new Trigger[LordaViaApi.MAX_DIO_TRIG_COUNT];
                }
                if (m_triggers[0] == null && m_triggersDataSet != null && m_triggersDataSet[0] != null) {
                    // m_triggersDataSet is null until InitializeControl runs, so the trigger stays
                    // null until then; slot 1 is also null when the device reports fewer than two
                    // triggers.
                    m_triggers[0] = new Trigger(
                        this, m_triggersDataSet[0], TBufferedDoCtrl.getTrigger(NativeCtrl, 0), 0);
                }
                // Repeated reads return the cached Trigger until DeinitializeControl sets
                // m_triggers to null.
                return m_triggers[0];
            }
        }

        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get
            {
                if (m_triggers == null) {
                    m_triggers = new Trigger[LordaViaApi.MAX_DIO_TRIG_COUNT];
                }
                // Same lazy pattern as Trigger, using index 1 for the data set, the native trigger
                // and the wrapper.
                if (m_triggers[1] == null && m_triggersDataSet != null && m_triggersDataSet[1] != null) {
                    m_triggers[1] = new Trigger(
                        this, m_triggersDataSet[1], TBufferedDoCtrl.getTrigger(NativeCtrl, 1), 1);
                }
                return m_triggers[1];
            }
        }
        #endregion

        #endregion


        #region public methods
        /// <summary>
        /// Prepare a synchronous Digital Output
        /// </summary>
        public ErrorCode Prepare()
        {
            // Forwards to the native control and returns its ErrorCode unchanged; no run state is
            // tracked on the managed side.
            return TBufferedDoCtrl.Prepare(NativeCtrl);
        }

        /// <summary>
        /// Make Transfer a cycle of the synchronous Digital Output
        /// </summary>
        public ErrorCode RunOnce()
        {
            return TBufferedDoCtrl.RunOnce(NativeCtrl);
        }

        /// <summary>
        /// Make the synchronous Digital Output into RUNNING state
        /// </summary>
        public ErrorCode Start()
        {
            return TBufferedDoCtrl.Start(NativeCtrl);
        }

        /// <summary>
        /// Stop the synchronous Digital Output and return to IDLE state
        /// </summary>
        /// <param name="action">The stop action passed to the driver.</param>
        public ErrorCode Stop(int action)
        {
            // The action value is passed through as an int, with no check here.
            return TBufferedDoCtrl.Stop(NativeCtrl, action);
        }

        /// <summary>
        /// Release the buffer space occupied by the BufferedDoCtrl
        /// </summary>
        public void Release()
        {
            // Unlike the other forwarding methods, this returns no ErrorCode to the caller.
            TBufferedDoCtrl.Release(NativeCtrl);
        }

        /// <summary>
        /// Write port data to the buffer, one byte per port sample.
        /// </summary>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="portData">
        /// Value array to be set; it must hold at least count values.
        /// </param>
        public unsafe ErrorCode SetData(Int32 count, Byte[] portData)
        {
            // The driver reads count items from the pinned array, so a shorter array is refused.
            if ( portData != null && portData.Length < count ) {
                // Example: count 100 with a 64-byte array returns ErrorBufferTooSmall without
                // calling the driver; a null array skips this check.
                return ErrorCode.ErrorBufferTooSmall;
            }
            // Pinning holds the array in place for the native call; for a null array the pointer
            // is null, and the pin ends when the block exits after SetData returns.
            fixed ( Byte* p = portData ) {
                return TBufferedDoCtrl.SetData( NativeCtrl, count, p );
            }
        }
        #endregion


        #region public events

        /// <summary>
        /// Backing list read by OnNativeEvent and updated only through addEventHandler and
        /// removeEventHandler in the accessors below.
        /// </summary>
        private event EventHandler<BfdDoEventArgs> m_dataTransmitted;

        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> DataTransmitted
        {
            add
            {
                // Adding the first handler also registers the native callback for this id; later
                // handlers only join the managed list.
                addEventHandler(EventId.EvtBufferedDoDataTransmitted, ref m_dataTransmitted, value);
            }
            remove
            {
                // Removing the last handler also unregisters the native callback for this id.
                removeEventHandler(EventId.EvtBufferedDoDataTransmitted, ref m_dataTransmitted, value);
            }
        }

        private event EventHandler<BfdDoEventArgs> m_underrun;

        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> Underrun
        {
            add
            {
                // Same registration pattern, for the underrun event id.
                addEventHandler(EventId.EvtBufferedDoUnderrun, ref m_underrun, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedDoUnderrun, ref m_underrun, value);
            }
        }

        private event EventHandler<BfdDoEventArgs> m_cacheEmptied;

        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> CacheEmptied
        {
            add
            {
                // Same registration pattern, for the cache-emptied event id.
                addEventHandler(EventId.EvtBufferedDoCacheEmptied, ref m_cacheEmptied, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedDoCacheEmptied, ref m_cacheEmptied, value);
            }
        }

        private event EventHandler<BfdDoEventArgs> m_transStopped;

        /// <summary>
        /// The public name TransitStopped is backed by m_transStopped and the
        /// EvtBufferedDoTransStopped id.
        /// </summary>
        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> TransitStopped
        {
            add
            {
                addEventHandler(EventId.EvtBufferedDoTransStopped, ref m_transStopped, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedDoTransStopped, ref m_transStopped, value);
            }
        }

        private event EventHandler<BfdDoEventArgs> m_stopped;

        [Category("Buffered DO Events")]
        public event EventHandler<BfdDoEventArgs> Stopped
        {
            add
            {
                // Same registration pattern, for the stopped event id.
                addEventHandler(EventId.EvtBufferedDoStopped, ref m_stopped, value);
            }
            remove
            {
                removeEventHandler(EventId.EvtBufferedDoStopped, ref m_stopped, value);
            }
        }

        #endregion


        #region internal members

        /// <summary>
        /// Returns false, leaving every data set null, when base initialization fails or the device
        /// lacks buffered DO; the getters and serialization methods depend on that state.
        /// </summary>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl()) {
                return false;
            }
            if (!Features.BufferedDoSupported) {
                return false;
            }

            // The snapshots are loaded from the native objects here, and the scan port snapshot
            // also receives Features.PortCount.
            m_scanPortDataSet = new ScanPortDataSet(
                TBufferedDoCtrl.getScanPort(NativeCtrl), Features.PortCount);

            m_convertClockDataSet = new ConvertClockDataSet(
                TBufferedDoCtrl.getConvertClock(NativeCtrl));

            m_triggersDataSet = new TriggerDataSet[LordaViaApi.MAX_DIO_TRIG_COUNT];
            // Example: DoTriggerCount 1 creates only entry 0, and entry 1 keeps the null that the
            // new array starts with.
            for (int i = 0; i < Features.DoTriggerCount; ++i) {
                m_triggersDataSet[i] = new TriggerDataSet(TBufferedDoCtrl.getTrigger(NativeCtrl, i));
            }
            return true;
        }

        protected override void DeinitializeControl()
        {
            // Base state is torn down first, then every cached wrapper and snapshot is dropped, so
            // the next initialization and property reads build fresh ones.
            base.DeinitializeControl();
            m_scanPort = null;
            m_scanPortDataSet = null;
            m_convertClock = null;
            m_convertClockDataSet = null;
            m_triggers = null;
            m_triggersDataSet = null;
        }

        internal override void  SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // When the control is uninitialized or the device is opened read-only, no buffered-DO
            // keys are written; the base class values above are still written.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead) {
                return;
            }

            info.AddValue("portStart", m_scanPortDataSet.PortStart);
            info.AddValue("portCount", m_scanPortDataSet.PortCount);
 
            info.AddValue("sectLength", m_scanPortDataSet.SectionLength);
            info.AddValue("sectCount", m_scanPortDataSet.SectionCount);

            // portMap is written only when present, which is why DeserializeControl reads it
            // inside a try.
            if (m_scanPortDataSet.PortMap != null) {
                info.AddValue("portMap", m_scanPortDataSet.PortMap);
            }

            info.AddValue("convClkSrc", m_convertClockDataSet.Source);
            info.AddValue("convClkRate", m_convertClockDataSet.Rate);
   
            // Trigger keys are written only for triggers the device has: the trig keys for index 0
            // and the trig1 keys for index 1.
            if(Features.DoTriggerCount > 0)
            {
                info.AddValue("trigSrc"                  , m_triggersDataSet[0].Source);
                info.AddValue("trigEdge"                 , m_triggersDataSet[0].Edge);
                info.AddValue("trigLevel"                , m_triggersDataSet[0].Level);
                info.AddValue("trigAction"               , m_triggersDataSet[0].Action);
                info.AddValue("trigDelayPerChan"         , m_triggersDataSet[0].DelayCount);
                info.AddValue("trigHysteresisIndex"      , m_triggersDataSet[0].HysteresisIndex);
            }   
            if(Features.DoTriggerCount > 1)
            {
                info.AddValue("trig1Src"                 , m_triggersDataSet[1].Source);
                info.AddValue("trig1Edge"                , m_triggersDataSet[1].Edge);
                info.AddValue("trig1Level"               , m_triggersDataSet[1].Level);
                info.AddValue("trig1Action"              , m_triggersDataSet[1].Action);
                info.AddValue("trig1DelayPerChan"        , m_triggersDataSet[1].DelayCount);
                info.AddValue("trig1HysteresisIndex"     , m_triggersDataSet[1].HysteresisIndex);        
            }
        }

        internal override void  DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            // Same guard as SerializeControl, so restoring into an uninitialized or read-only
            // control changes nothing here.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead) {
                return;
            }

            m_scanPortDataSet.PortStart = info.GetInt32("portStart");
            m_scanPortDataSet.PortCount = info.GetInt32("portCount");
            
            m_scanPortDataSet.SectionLength = info.GetInt32("sectLength");
            m_scanPortDataSet.SectionCount = info.GetInt32("sectCount");

            // A stream without portMap makes GetValue throw SerializationException; the catch
            // keeps the current map.
            try {
                m_scanPortDataSet.PortMap = (byte[])info.GetValue("portMap", typeof(byte[]));
            } catch (SerializationException) {}

            // Pushes the scan port snapshot, including any restored map, to the native scan port.
            m_scanPortDataSet.SaveTo(TBufferedDoCtrl.getScanPort(NativeCtrl));

            // Enum settings were stored as their integer values and are cast back here.
            m_convertClockDataSet.Source = (SignalDrop)info.GetInt32("convClkSrc");
            m_convertClockDataSet.Rate = info.GetDouble("convClkRate");
            m_convertClockDataSet.SaveTo(TBufferedDoCtrl.getConvertClock(NativeCtrl));

            if(Features.DoTriggerCount > 0)
            {
                m_triggersDataSet[0].Source = (SignalDrop)info.GetInt32("trigSrc");
                m_triggersDataSet[0].Edge = (ActiveSignal)info.GetInt32("trigEdge");
                m_triggersDataSet[0].Level = info.GetDouble("trigLevel");
                m_triggersDataSet[0].Action = (TriggerAction)info.GetInt32("trigAction");
                m_triggersDataSet[0].DelayCount = info.GetInt32("trigDelayPerChan");
                // HysteresisIndex is optional; when its key is missing the previous value stays
                // and SaveTo still applies the other settings.
                try {
                    m_triggersDataSet[0].HysteresisIndex = info.GetDouble("trigHysteresisIndex");
                } catch (SerializationException) {}        
                m_triggersDataSet[0].SaveTo(TBufferedDoCtrl.getTrigger(NativeCtrl,0));
            }       
            if(Features.DoTriggerCount > 1)
            {
                // The whole second-trigger block is tolerant: a missing key stops reading at that
                // point, values read before it are kept, and SaveTo still runs with the mix of
                // restored and previous values.
                try {
                    m_triggersDataSet[1].Source = (SignalDrop)info.GetInt32("trig1Src");
                    m_triggersDataSet[1].Edge = (ActiveSignal)info.GetInt32("trig1Edge");
                    m_triggersDataSet[1].Level = info.GetDouble("trig1Level");
                    m_triggersDataSet[1].Action = (TriggerAction)info.GetInt32("trig1Action");
                    m_triggersDataSet[1].DelayCount = info.GetInt32("trig1DelayPerChan");
                    m_triggersDataSet[1].HysteresisIndex = info.GetDouble("trig1HysteresisIndex"); 
                } catch (SerializationException) {}
                m_triggersDataSet[1].SaveTo(TBufferedDoCtrl.getTrigger(NativeCtrl,1)); 
            }       
        }


        private void addEventHandler(EventId id, ref EventHandler<BfdDoEventArgs> handlers, EventHandler<BfdDoEventArgs> x)
        {
            // Registration happens only on the change from no handlers to one; if handlers are
            // already present, the native side is untouched.
            bool first = (handlers == null);
            handlers += x;
            if (first) {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id, ref EventHandler<BfdDoEventArgs> handlers, EventHandler<BfdDoEventArgs> x)
        {
            // Removing from an empty list does nothing and leaves the native registration as it
            // is.
            if (handlers == null) {
                return;
            }

            handlers -= x;
            // After the last handler is removed, the native callback for this id is unregistered;
            // removing a handler that was never added leaves a non-empty list, and the
            // registration, unchanged.
            if (handlers == null) {
                TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TBfdDoEventArgs args,  IntPtr userParam)
        {
            // Events that arrive while the control is idle are dropped before any handler is
            // looked up.
            if (IsIdle()) {
                return;
            }
            // The list is copied into a local, so the null check and the invocation see the same
            // delegate.
            EventHandler<BfdDoEventArgs> handlers = null;
            switch (args.Id) {

                case EventId.EvtBufferedDoDataTransmitted:
                    handlers = m_dataTransmitted;
                    break;
                case EventId.EvtBufferedDoUnderrun:
                    handlers = m_underrun;
                    break;
                case EventId.EvtBufferedDoTransStopped:
                    handlers = m_transStopped;
                    break;
                case EventId.EvtBufferedDoStopped:
                    handlers = m_stopped;
                    break;
                case EventId.EvtBufferedDoCacheEmptied:
                    handlers = m_cacheEmptied;
                    break;
                // For ids not listed above, handlers stays null and the event is ignored.
                default:
                    break;
            }
            if (handlers != null) {
                // Every event gets a new managed args object built from the native struct's id,
                // offset and count.
                handlers (this, new BfdDoEventArgs(
                    args.Id, args.Offset, args.Count
               ));
            }
        }
        #endregion
    }

    /// <summary>
    /// BufferedDoEvent event argument class
    /// </summary>
    public class BfdDoEventArgs : EventArgs
    {
        /// <summary>
        /// Plain holders for the values copied from the native event; all three are settable.
        /// </summary>
        private EventId m_id;
        private int m_offset;
        private int m_count;

        public BfdDoEventArgs(EventId id, int offset,int count)
        {
            m_id = id;
            m_offset = offset;
            m_count = count;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Offset
        {
            get { return m_offset; } 
            set { m_offset = value; } 
        }
   
        public int Count
        {
            get { return m_count; } 
            set { m_count = value; } 
        }

        public EventId Id
        {
            get { return m_id; }
            set { m_id = value; }
        }
    }
    #endregion 
}
