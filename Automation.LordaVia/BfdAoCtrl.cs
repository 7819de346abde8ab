using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>
    /// The buffered output component: it owns lazily built wrappers for the scan channel, convert
    /// clock and two triggers, and forwards native buffered output events to managed subscribers.
    /// </summary>
    [ToolboxBitmap(typeof(BufferedAoCtrl), "Icon.BufferedAoCtrl.bmp")]
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("DataTransmitted")]
    [Designer("Automation.LordaVia.Design.BufferedAoDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    public class BufferedAoCtrl : AoCtrlBase
    {
        /// <summary>
        /// The wrapper objects are created on first property access, and the data sets are created
        /// in InitializeControl. Both are cleared in DeinitializeControl so they are rebuilt
        /// against a new native control.
        /// </summary>
        private ScanChannel         m_scanChannel       = null;
        private ScanChannelDataSet  m_scanChannelDataSet= null;
        private ConvertClock        m_cnvtClock         = null;
        private ConvertClockDataSet m_cnvtClockDataSet  = null;

        /// <summary>
        /// Both trigger arrays have fixed length 2. Index 0 backs Trigger and index 1 backs
        /// Trigger1.
        /// </summary>
        private Trigger[]           m_triggers          = null;
        private TriggerDataSet[]    m_triggersDataSet   = null;

        /// <summary>
        /// This field mirrors the native streaming flag so the getter and serialization need no
        /// native call. Every write path also pushes the value to the native control.
        /// </summary>
        private bool                m_streaming         = false;

        /// <summary>
        /// Each event keeps its own delegate chain. The native callback is registered per event id
        /// only while that chain is non-empty.
        /// </summary>
        private event EventHandler<BfdAoEventArgs> m_dataTransmitted   = null;
        private event EventHandler<BfdAoEventArgs> m_underrun          = null;
        private event EventHandler<BfdAoEventArgs> m_cacheEmptied      = null;
        private event EventHandler<BfdAoEventArgs> m_transStopped      = null;
        private event EventHandler<BfdAoEventArgs> m_stopped           = null;

        /// <summary>
        /// The bound delegate is kept in a field so the same instance is passed to both native add
        /// and remove. It also stays referenced for as long as the native side may call it.
        /// </summary>
        private BfdAoEventDelegate m_nativeDelegate = null;

//- constructors -----------------------------------------------------

        /// <summary>
        /// Default constructor
        /// </summary>
        public BufferedAoCtrl( )
            : base()
        {
            // The native control is created for the buffered output scenario before anything else
            // touches NativeCtrl.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedAo);

            // The delegate is bound once here. Later registrations reuse this instance rather than
            // creating a new one per call.
            m_nativeDelegate = OnNativeEvent;
        }

        /// <summary>
        /// Constructor for the designer.
        /// </summary>
        /// <param name="container">
        /// A IContainer which contain the control.
        /// </param>
        public BufferedAoCtrl( IContainer container )
            : base(container)
        {
            // This mirrors the default constructor so designer-created instances get the same
            // native control and callback.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceBufferedAo);

            m_nativeDelegate = OnNativeEvent;
        }

//- properties -------------------------------------------------------

        /// <summary>
        /// The host buffer pointer.
        /// </summary>
        [Browsable(false)]
        public IntPtr Buffer
        {
            // This returns the native host buffer address as is. Its lifetime follows the native
            // control, and Release can invalidate it.
            get {
                return TBufferedAoCtrl.getBuffer(NativeCtrl);
            }
        }

        /// <summary>
        /// The buffer capacity.
        /// </summary>
        [Browsable(false)]
        public Int32 BufferCapacity
        {
            get {
                return TBufferedAoCtrl.getBufferCapacity(NativeCtrl);
            }
        }

        /// <summary>
        /// Turns on or off the feature of streaming span.
        /// If the streaming span mode is enabled, the data transmission
        /// will be restarted from beginning automatically if the data in buffer are
        /// transmitted over(reach end of buffer).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Streaming or not.")]
        public bool Streaming
        {
            get {
                return m_streaming;
            }
            set {
                // Streaming cannot change while the device runs. The busy error is raised before
                // either the field or the native flag is touched, so the two stay in agreement.
                if ( IsRunning() ) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // The managed copy is written first and then pushed to the native control. Both
                // must change together, or serialization would save a value the device is not
                // using.
                m_streaming = value;
                TBufferedAoCtrl.setStreaming( NativeCtrl, value );
            }
        }

        /// <summary>
        /// Returns scan channel settings.
        /// </summary>
        [Description("Scan channel settings.")]
        public ScanChannel ScanChannel
        {
            get {
                // The wrapper is built only when buffered output is supported. Otherwise this
                // returns null, and it keeps retrying on each access until it can be built.
                if ( Features.BufferedAoSupported && m_scanChannel==null )
                {
                    // The wrapper gets the data set created in InitializeControl, so it is only
                    // fully backed after initialization.
                    m_scanChannel = new ScanChannel( this,
                                                     m_scanChannelDataSet,
                                                     TBufferedAoCtrl.getScanChannel(NativeCtrl) );
                }
                return m_scanChannel;
            }
        }

        /// <summary>
        /// Returns convert clock settings.
        /// </summary>
        [Description("Convert clock settings.")]
        public ConvertClock ConvertClock
        {
            get {
                // This follows the same lazy, feature-gated rule as ScanChannel. It returns null
                // when buffered output is unsupported.
                if ( Features.BufferedAoSupported && m_cnvtClock==null )
                {
                    m_cnvtClock = new ConvertClock( this,
                                                    m_cnvtClockDataSet,
                                                    TBufferedAoCtrl.getConvertClock(NativeCtrl) );
                }
                return m_cnvtClock;
            }
        }

        /// <summary>
        /// Returns trigger settings.
        /// </summary>
        [Description("Trigger settings.")]
        public Trigger Trigger
        {
            get {
                // The shared two-slot array is allocated by whichever trigger getter runs first.
                if ( m_triggers==null ) {
                    m_triggers = new Trigger[2];
                }
                if ( m_triggers[0]==null ) {
                    // Slot 0 pairs with native trigger index 0 and data set 0. The trailing index
                    // argument must match the slot.
                    m_triggers[0] = new Trigger( this,
                                                 m_triggersDataSet[0],
                                                 TBufferedAoCtrl.getTrigger( NativeCtrl, 0 ),
                                                 0 );
                }
                return m_triggers[0];
            }
        }

        /// <summary>
        /// Returns trigger1 settings.
        /// </summary>
        [Description("Trigger1 settings.")]
        public Trigger Trigger1
        {
            get {
                if ( m_triggers==null ) {
                    m_triggers = new Trigger[2];
                }
                if ( Features.TriggerCount > 1 && m_triggers[1]==null ) {
                    // Slot 1 pairs with native trigger index 1 and data set 1.
                    m_triggers[1] = new Trigger( this,
                                                 m_triggersDataSet[1],
                                                 TBufferedAoCtrl.getTrigger( NativeCtrl, 1 ),
                                                 1 );
                }
                return m_triggers[1];
            }
        }

//{ Mehods

        /// <summary>
        /// Prepare the buffered AO to transmit data, and switch device to output mode.
        /// </summary>
        /// 
        /// <remarks>
        /// This method is usually used together with the property {@link #Streaming},
        /// just like: Set buffer content using method {@link #SetData}, set property
        /// {@link #Streaming} to specify whether the buffer is a circular buffer,
        /// then call this method, wait until the run-state of buffer is finished,
        /// then call method {@link #RunOnce} to output the buffer content.
        /// </remarks>
        public ErrorCode Prepare( )
        {
            return TBufferedAoCtrl.Prepare( NativeCtrl );
        }

        /// <summary>
        /// Prepare, output buffer content and wait until device is IDLE.
        /// </summary>
        public ErrorCode RunOnce( )
        {
            return TBufferedAoCtrl.RunOnce( NativeCtrl );
        }

        /// <summary>
        /// Start the buffered transmission.
        /// </summary>
        public ErrorCode Start( )
        {
            return TBufferedAoCtrl.Start( NativeCtrl );
        }

        /// <summary>
        /// Stop the buffered AO.
        /// </summary>
        /// <param name="action">
        /// Stop action: stop transition or return to idle immediately.
        /// </param>
        public ErrorCode Stop(int action)
        {
            return TBufferedAoCtrl.Stop( NativeCtrl, action );
        }

        /// <summary>
        /// Release buffer.
        /// </summary>
        public void Release( )
        {
            TBufferedAoCtrl.Release( NativeCtrl );
        }

        /// <summary>
        /// Write raw data of 16 bits to the buffer.
        /// </summary>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="rawData">
        /// Value array to be set; it must hold at least count values.
        /// </param>
        public ErrorCode SetData(Int32 count, Int16[] rawData)
        {
            return NativeSetData( count, rawData );
        }

        /// <summary>
        /// Write raw data of 32 bits to the buffer.
        /// </summary>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="rawData">
        /// Value array to be set; it must hold at least count values.
        /// </param>
        public ErrorCode SetData(Int32 count, Int32[] rawData)
        {
            return NativeSetData( count, rawData );
        }

        /// <summary>
        /// Write scaled data to the buffer.
        /// </summary>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="scaledData">
        /// Value array to be set; it must hold at least count values.
        /// </param>
        public ErrorCode SetData(Int32 count, Double[] scaledData)
        {
            return NativeSetData( count, scaledData );
        }

        /// <summary>
        /// Shared by the SetData forms. dt gives the native side the element type of data by its
        /// size in bytes: 2 for raw Int16, 4 for raw Int32, 8 for scaled Double.
        /// </summary>
        private unsafe ErrorCode NativeSetData<T>(Int32 count, T[] data) where T : unmanaged
        {
            // The driver reads count items from the pinned array, so a shorter array is refused.
            if ( data != null && data.Length < count ) {
                return ErrorCode.ErrorBufferTooSmall;
            }
            fixed ( T* p = data ) {
                return TBufferedAoCtrl.SetData( NativeCtrl, sizeof(T), count, p );
            }
        }

//{ obselete methods

        /// <summary>
        /// Use method <see cref="RunOnce()"/> or <see cref="Start()"/> instead.
        /// </summary>
        /// <param name="asynchronous">
        /// Specify run in synchronous mode or asynchronous mode.
        /// </param>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode RunOnce(Boolean asynchronous)
        {
            // The synchronous form maps straight to the current RunOnce.
            if ( !asynchronous ) {
                return RunOnce();
            }

            // Asynchronous single runs need a non-circular buffer, so streaming is forced off
            // before Start. The Streaming setter throws if the device is already running.
            Streaming = false;
            return Start();
        }

        /// <summary>
        /// Use method <see cref="Start()"/> instead.
        /// </summary>
        /// <returns>
        /// It returns warning or error code, and it returns Success if no error occurred.
        /// </returns>
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode Run( )
        {
            // Continuous run means circular output, so streaming is forced on before Start.
            Streaming = true;
            return Start();
        }

        /// <summary>
        /// Use method<see cref="SetData(Int32, double[])"/> instead;
        /// 'offset' is an OBSOLETE parameter and is NOT used inside this function anymore.
        /// </summary>
        /// <param name="offset"> 
        ///  OBSOLETE PARAMETER and is NOT used inside this function. 
        /// </param>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="rawData"> 
        /// Value array to be set.
        /// </param>
        /// <returns>
        /// It returns warning or error code, and it returns Success if no error occurred.
        /// </returns>
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode SetData(Int32 offset, Int32 count, Int16[] rawData)
        {
            // The offset argument is ignored. Only count and the data are forwarded.
            return SetData(count, rawData);
        }

        /// <summary>
        /// Use method<see cref="SetData(Int32, int[])"/> instead;
        /// 'offset' is an OBSOLETE parameter and is NOT used inside this function anymore.
        /// </summary>
        /// <param name="offset"> 
        ///  OBSOLETE PARAMETER and is NOT used inside this function. 
        /// </param>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="rawData">
        /// Value array to be set.
        /// </param>
        /// <returns>
        /// It returns warning or error code, and it returns Success if no error occurred.
        /// </returns>
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode SetData(Int32 offset, Int32 count, Int32[] rawData)
        {
            return SetData(count, rawData);
        }

        /// <summary>
        /// Use method<see cref="SetData(Int32, double[])"/> instead;
        /// 'offset' is an OBSOLETE parameter and is NOT used inside this function anymore.
        /// </summary>
        /// <param name="offset"> 
        ///  OBSOLETE PARAMETER and is NOT used inside this function. 
        /// </param>
        /// <param name="count">
        /// Specify the count value to be set.
        /// </param>
        /// <param name="scaledData"> 
        /// Value array to be set.
        /// </param>
        /// <returns>
        /// It returns warning or error code, and it returns Success if no error occurred.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The method is obsolete.")]
        public ErrorCode SetData(Int32 offset, Int32 count, Double[] scaledData)
        {
            return SetData(count, scaledData);
        }

//- events -----------------------------------------------------------

        /// <summary>
        /// Occurs when 'dataCount' data are transmitted once, and it is always issued
        /// even when the device is in stopping.
        /// </summary>
        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> DataTransmitted {
            // Only the first subscriber for this id registers the native callback. Later ones just
            // join the managed chain.
            add { addEventHandler( EventId.EvtBufferedAoDataTransmitted,
                                   ref m_dataTransmitted,
                                   value ); }
            // The native callback is removed only when the last managed subscriber leaves.
            remove { removeEventHandler( EventId.EvtBufferedAoDataTransmitted,
                                         ref m_dataTransmitted,
                                         value ); }
        }

        /// <summary>
        /// Occurs when buffered AO is underrun, but it is not issued when the device
        /// is in stopping.
        /// </summary>
        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> Underrun {
            add { addEventHandler( EventId.EvtBufferedAoUnderrun,
                                   ref m_underrun,
                                   value ); }
            remove { removeEventHandler( EventId.EvtBufferedAoUnderrun,
                                         ref m_underrun, 
                                         value ); }
        }

        /// <summary>
        /// Occurs when all data buffered in the page cache are transmitted.
        /// </summary>
        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> CacheEmptied {
            add { addEventHandler( EventId.EvtBufferedAoCacheEmptied,
                                   ref m_cacheEmptied,
                                   value); }
            remove { removeEventHandler( EventId.EvtBufferedAoCacheEmptied,
                                         ref m_cacheEmptied,
                                         value ); }
        }

        /// <summary>
        /// Occurs when device is actually stopped, which means all buffered data
        /// are transmitted and all D/A channels output their bias voltages.
        /// </summary>
        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> TransitStopped {
            add { addEventHandler( EventId.EvtBufferedAoTransStopped,
                                   ref m_transStopped,
                                   value ); }
            remove { removeEventHandler( EventId.EvtBufferedAoTransStopped,
                                         ref m_transStopped,
                                         value ); }
        }

        /// <summary>
        /// Occurs when device is stopped by the <see cref="Stop"/>.
        /// </summary>
        [Category("Buffered AO Events")]
        public event EventHandler<BfdAoEventArgs> Stopped {
            add { addEventHandler( EventId.EvtBufferedAoStopped,
                                   ref m_stopped,
                                   value ); }
            remove { removeEventHandler( EventId.EvtBufferedAoStopped,
                                         ref m_stopped,
                                         value ); }
        }

//- overrides --------------------------------------------------------

        /// <summary>
        /// You can override this method to implement your own initialization actions
        /// and you must call this method at the beginning of your method.
        /// </summary>
        /// <returns>
        /// True if the control is initialized and buffered AO is supported, otherwise false.
        /// </returns>
        protected override Boolean InitializeControl()
        {
            // The base class must succeed first, since it creates the features and state read
            // below.
            if ( !base.InitializeControl() ) {
                return false;
            }

            // Without buffered output support, no data sets are built. The control reports itself
            // as not initialized, and the lazy getters above return null.
            if ( !Features.BufferedAoSupported ) {
                return false;
            }

            // The data sets snapshot the current native settings and are what the serializer reads
            // and writes.
            m_scanChannelDataSet = new ScanChannelDataSet( TBufferedAoCtrl.getScanChannel(NativeCtrl) );
            m_cnvtClockDataSet = new ConvertClockDataSet( TBufferedAoCtrl.getConvertClock(NativeCtrl) );

            // The array always has two slots, but only Features.TriggerCount of them are filled.
            // Unfilled slots stay null, and later code checks TriggerCount before indexing.
            m_triggersDataSet = new TriggerDataSet[2];
            for ( Int32 i=0; i<Features.TriggerCount; i++ ) {
                m_triggersDataSet[i] = new TriggerDataSet( TBufferedAoCtrl.getTrigger( NativeCtrl, i ) );
            }

            // Streaming starts off after every initialization, whatever the flag held before.
            m_streaming = false;

            return true;
        }

        /// <summary>
        /// You can override this method to implement your own cleanup actions and make the
        /// control no initialized, and you must call this method at the end of your method.
        /// </summary>
        protected override void DeinitializeControl()
        {
            // The base cleans up first. The local wrappers and data sets are then dropped so the
            // next initialization rebuilds them against the new native state.
            base.DeinitializeControl();

            m_scanChannel = null;
            m_scanChannelDataSet = null;

            m_cnvtClock = null;
            m_cnvtClockDataSet = null;

            m_triggers = null;
            m_triggersDataSet = null;
        }

        /// <summary>
        /// You can override this method to implement your own serialization actions and you must
        /// call this method at the beginning of your method.
        /// </summary>
        /// <param name="info">
        /// A SerializationInfo object to be serialized.
        /// </param>
        /// <param name="context">
        /// A StreamingContext object.
        /// </param>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing is saved when uninitialized or when the device is opened read-only. In those
            // cases the data sets may not exist or cannot be written back.
            if ( !Initialized || SelectedDevice.DeviceMode==AccessMode.ModeRead ) {
                return;
            }

            // These key names form the persisted format. Renaming one breaks loading of previously
            // saved designer state.
            info.AddValue( "samplesPerChan", m_scanChannelDataSet.Samples );
            info.AddValue( "sectionPerChan", m_scanChannelDataSet.Interval );
            info.AddValue( "channelStart", m_scanChannelDataSet.ChannelStart );
            info.AddValue( "channelCount", m_scanChannelDataSet.ChannelCount );
            info.AddValue( "streaming", m_streaming );

            info.AddValue( "cnvtClkSrc", m_cnvtClockDataSet.Source );
            info.AddValue( "cnvtClkRate", m_cnvtClockDataSet.Rate );

            // Trigger keys are written only for triggers the device has. The reader applies the
            // same TriggerCount checks.
            if ( Features.TriggerCount > 0 ) {
                info.AddValue( "trigSrc", m_triggersDataSet[0].Source );
                info.AddValue( "trigEdge", m_triggersDataSet[0].Edge );
                info.AddValue( "trigLevel", m_triggersDataSet[0].Level );
                info.AddValue( "trigAction", m_triggersDataSet[0].Action );
                info.AddValue( "trigDelayPerChan", m_triggersDataSet[0].DelayCount );
                info.AddValue( "trigHysteresisIndex", m_triggersDataSet[0].HysteresisIndex );
            }

            if ( Features.TriggerCount > 1 ) {
                info.AddValue("trig1Src", m_triggersDataSet[1].Source);
                info.AddValue("trig1Edge", m_triggersDataSet[1].Edge);
                info.AddValue("trig1Level", m_triggersDataSet[1].Level);
                info.AddValue("trig1Action", m_triggersDataSet[1].Action);
                info.AddValue("trig1DelayPerChan", m_triggersDataSet[1].DelayCount);
                info.AddValue("trig1HysteresisIndex", m_triggersDataSet[1].HysteresisIndex);
            }
        }

        /// <summary>
        /// You can override this method to implement your own deserialization actions and you must
        /// call this method at the beginning of your method.
        /// </summary>
        /// <param name="info">
        /// A SerializationInfo object to be deserialized.
        /// </param>
        /// <param name="context">
        /// A StreamingContext object.
        /// </param>
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            // The guard matches SerializeControl, so the same conditions that skip saving also
            // skip loading.
            if ( !Initialized || SelectedDevice.DeviceMode==AccessMode.ModeRead ) {
                return;
            }

            // The scan channel keys are read without a fallback, so a missing key throws. They are
            // then applied to the native control in one SaveTo call.
            m_scanChannelDataSet.Samples = info.GetInt32("samplesPerChan");
            m_scanChannelDataSet.Interval = info.GetInt32("sectionPerChan");
            m_scanChannelDataSet.ChannelStart = info.GetInt32("channelStart");
            m_scanChannelDataSet.ChannelCount = info.GetInt32("channelCount");
            m_scanChannelDataSet.SaveTo( TBufferedAoCtrl.getScanChannel(NativeCtrl) );

            // The streaming key may be absent from older saved data. In that case the value from
            // initialization, false, is kept.
            try{
                m_streaming = info.GetBoolean("streaming");
                TBufferedAoCtrl.setStreaming( NativeCtrl, m_streaming );
            }catch( SerializationException ){}

            // The stored integers are cast back to enums without range checks.
            m_cnvtClockDataSet.Source = (SignalDrop)info.GetInt32("cnvtClkSrc");
            m_cnvtClockDataSet.Rate = info.GetDouble("cnvtClkRate");
            m_cnvtClockDataSet.SaveTo( TBufferedAoCtrl.getConvertClock(NativeCtrl) );

            if ( Features.TriggerCount > 0 ) {
                m_triggersDataSet[0].Source = (SignalDrop)info.GetInt32("trigSrc");
                m_triggersDataSet[0].Edge = (ActiveSignal)info.GetInt32("trigEdge");
                m_triggersDataSet[0].Level = info.GetDouble("trigLevel");
                m_triggersDataSet[0].Action = (TriggerAction)info.GetInt32("trigAction");
                m_triggersDataSet[0].DelayCount = info.GetInt32("trigDelayPerChan");

                // When the hysteresis key is missing, trigger 0 keeps its current hysteresis but
                // its other settings are still applied.
                try{
                    m_triggersDataSet[0].HysteresisIndex = info.GetDouble("trigHysteresisIndex");
                }catch( SerializationException ) {}

                m_triggersDataSet[0].SaveTo( TBufferedAoCtrl.getTrigger( NativeCtrl, 0 ) );
            }

            if ( Features.TriggerCount > 1 ) {
                // All trigger 1 keys share one try block. If one key is missing, the assignments
                // after it are skipped, but SaveTo still writes whatever the data set holds.
                try{
                    m_triggersDataSet[1].Source = (SignalDrop)info.GetInt32("trig1Src");
                    m_triggersDataSet[1].Edge = (ActiveSignal)info.GetInt32("trig1Edge");
                    m_triggersDataSet[1].Level = info.GetDouble("trig1Level");
                    m_triggersDataSet[1].Action = (TriggerAction)info.GetInt32("trig1Action");
                    m_triggersDataSet[1].DelayCount = info.GetInt32("trig1DelayPerChan");
                    m_triggersDataSet[1].HysteresisIndex = info.GetDouble("trig1HysteresisIndex");
                }catch( SerializationException ){}

                m_triggersDataSet[1].SaveTo( TBufferedAoCtrl.getTrigger( NativeCtrl, 1 ) );
            }
        }

//- private section --------------------------------------------------

        private void addEventHandler(EventId id, ref EventHandler<BfdAoEventArgs> handlers, EventHandler<BfdAoEventArgs> x)
        {
            // Emptiness is checked before the add. Testing after it could not tell whether this is
            // the first subscriber.
            Boolean isFirstHandler = (handlers == null);
            handlers += x;
            if ( isFirstHandler ) {
                TDaqCtrlBase.addEventHandler( NativeCtrl, id, m_nativeDelegate, IntPtr.Zero );
            }
        }
        private void removeEventHandler(EventId id, ref EventHandler<BfdAoEventArgs> handlers, EventHandler<BfdAoEventArgs> x)
        {
            // Removing from an empty chain is a no-op and never unregisters natively.
            if ( handlers == null )
                return;

            handlers -= x;
            // The native registration is dropped only once the chain becomes empty. Removing a
            // handler that was never added leaves it in place.
            if ( handlers == null ) {
                TDaqCtrlBase.removeEventHandler( NativeCtrl, id, m_nativeDelegate, IntPtr.Zero );
            }
        }
        private void OnNativeEvent(IntPtr sender, ref TBfdAoEventArgs args, IntPtr userParam)
        {
            // Events arriving while the control is idle are dropped and never reach subscribers.
            if ( IsIdle() ) {
                return;
            }

            EventHandler<BfdAoEventArgs> eventHandlers;
            // The native event id selects which managed chain to invoke. Unknown ids fall to the
            // default case and are ignored.
            switch (args.Id) {
                case EventId.EvtBufferedAoDataTransmitted: eventHandlers = m_dataTransmitted; break;
                case EventId.EvtBufferedAoUnderrun: eventHandlers = m_underrun; break;
                case EventId.EvtBufferedAoTransStopped: eventHandlers = m_transStopped; break;
                case EventId.EvtBufferedAoStopped: eventHandlers = m_stopped; break;
                case EventId.EvtBufferedAoCacheEmptied: eventHandlers = m_cacheEmptied; break;

                default:
                    eventHandlers = null;
                    break;
            }

            // Fire event
            if (eventHandlers != null)
            {
                // Fresh event args are built from the native values for each invocation, so
                // subscribers may modify them freely.
                eventHandlers(this, new BfdAoEventArgs(args.Id, args.Offset, args.Count) );
            }
        }
    }


    /// <summary>
    /// Event data of the buffered AO events.
    /// </summary>
    public class BfdAoEventArgs : EventArgs
    {
        private EventId m_id;
        private int m_offset;
        private int m_count;


        /// <summary>
        /// Constructor
        /// </summary>
        public BfdAoEventArgs(EventId id, int offset, int count)
        {
            m_id = id;
            m_offset = offset;
            m_count = count;
        }


        /// <summary>
        /// OBSOLETE 
        /// </summary>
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
}
