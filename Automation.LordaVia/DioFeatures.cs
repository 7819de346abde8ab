using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// <para>DioFeatures describes the DIO features of the selected device.</para>
    /// </summary>
    ///<remarks>
    /// <para>
    ///   Use instance's Features indexer to read the device features. 
    ///   You want to change the specified feature values, for instance, let the D-In 
    ///   work on buffered sampling. You must select appropriate values via the parameters of the 
    ///   D-In feature's properties,and then call the InstantDiCtrl.ConfigureBufferedDi to 
    ///   make the settings works on actually device. 
    /// </para>
    ///
    /// <seealso cref="InstantDiCtrl.DioFeatures"/>
    /// <seealso cref="InstantDiCtrl.ConfigureBufferedDi"/>
    /// <see cref="InstantDoCtrl.DioFeatures"/>
    /// <see cref="InstantDoCtrl.ConfigureBufferedDo"/>
    /// </remarks>
    /// 
    public class DioFeatures
    {
        IntPtr m_nativeObj;
        bool   m_inputPort;
        internal DioFeatures(IntPtr nativeFeatures, bool inputPort)
        {
            m_nativeObj = nativeFeatures;
            m_inputPort = inputPort;
        }

        /// <summary>
        ///  <para>Gets a value that indicates whether the channels are of programmable I/O status.
        ///        true : this DIO port is port programmable.
        ///        false: this DIO port is not port programmable.
        ///  </para>
        ///  <para> Generally speaking, D-In port is fixed input attribute. 
        ///         But for port programmable DIO device, application can 
        ///         configure the channel of DIO attribute and direction 
        ///  </para>
        /// </summary>
        public bool PortProgrammable
        {
            get
            {
                // Any nonzero native flag counts as true, not just 1. The other boolean features
                // below follow the same rule.
                return TDioFeatures.getPortProgrammable(m_nativeObj) == 0 ? false : true;
            }
        }

        /// <summary>
        /// <para>Gets the count of DIO channels. 
        ///      For port-programmable DIO devices, the channel-count is 
        ///      the maximum count of DIO channel.
        /// </para>
        /// </summary>
        public Int32 ChannelCountMax
        {
            get
            {
                return TDioFeatures.getChannelCountMax(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>Gets the count of DIO port.</para>
        /// </summary>
        public Int32 PortCount
        {
            get
            {
                return TDioFeatures.getPortCount(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>Gets the value-array of the DIO port's type( Input or Output).
        ///  For port-programmable device, the port(s) last in the array are the
        ///  digital Input port(s).
        /// </para>
        /// <para>PortsType correspond to PortsId .</para>
        /// <para>Please refer to the DAQ hardware manual for DIO port description</para>
        /// </summary>
        public Byte[] PortsType
        {
            get
            {
                // Converted through TArray; the meaning of each byte follows PortsType's own
                // position, which matches the port order used by PortsId.
                IntPtr ptr = TDioFeatures.getPortsType(m_nativeObj);
                return TArray.ToByte(ptr, true);
            }

        }

        /// <summary>
        /// <para>Gets a value that indicates whether the DIO device supports D-In. </para>
        /// </summary>
        public bool DiSupported
        {
            get
            {
                return TDioFeatures.getDiSupported(m_nativeObj) == 0 ? false : true;
            }
        }

        /// <summary>
        /// <para>Gets a value that indicates whether the DIO device supports D-Out. </para>
        /// </summary>
        public bool DoSupported
        {
            get
            {
                return TDioFeatures.getDoSupported(m_nativeObj) == 0 ? false : true;
            }
        }

     
        /// <summary>
        /// <para>Gets the channel array, DiDataMask all ports(even if not a port).</para>
        /// <para>one byte for 1-port, Port map to byte[portIndex] </para>
        /// <para>For port programmable case, DiDataMask array is related to PortPrgDirection, 
        ///       each bit map to DIO port each channel. set 0: direction output, 
        ///       set 1: direction input. Direction of unused bits(does not map to any channels) in a port is undefined.</para>
        /// </summary>
        public Byte[] DiDataMask
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiDataMask(m_nativeObj);
                return TArray.ToByte(ptr, true);
            }
        }

        
        /// <summary>
        /// <para>Gets a value that indicates whether the DI device supports DI noise filtering feature.</para>
        /// </summary>
        public Boolean DiNoiseFilterSupported
        {
            get
            {
                return (TDioFeatures.getDiNoiseFilterSupported(m_nativeObj) == 0) ? false : true;
            }
        }


        /// <summary>
        /// <para>Gets a mask array indicate whether the DI device supports DI noise filtering 
        ///       feature for the port's channel.</para>
        /// </summary>
        public Byte[] DiNoiseFilterOfChannels
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiNoiseFilterOfChannels(m_nativeObj);
                return TArray.ToByte(ptr, true);
            }
        }

        /// <summary>
        /// <para>Gets the range of noise-filter blocking time value(in second) which 
        ///       a di device supports. If a di device does not supported the feature,
        ///       then the range Minimum=0 and Maximum =0 will be returned.
        /// </para>
        /// </summary>
        public MathInterval DiNoiseFilterBlockTimeRange
        {
            get
            {
                MathInterval mi;
                // The native call fills the interval through the out parameter. Per the summary, a
                // device without the feature reports 0 to 0.
                TDioFeatures.getDiNoiseFilterBlockTimeRange( m_nativeObj, out mi );
                return mi;
            }
        }

        
        /// <summary>
        /// <para>Gets a value that indicates whether the DI device supports D-In 
        ///       interrupt for single data-bit-change detection.</para>
        /// </summary>
        public Boolean DiintSupported
        {
            get
            {
                return (TDioFeatures.getDiintSupported(m_nativeObj) == 0) ? false : true;
            }
        }

        /// <summary>
        /// <para>Gets Bool that indicates whether the DI device supports DI interrupt 
        ///       feature with a gate control.</para>
        /// </summary>
        public Boolean DiintGateSupported
        {
            get
            {
                return (TDioFeatures.getDiintGateSupported(m_nativeObj) == 0) ? false : true;
            }
        }

        /// <summary>
        /// <para>Gets Bool that indicates whether the DIO device supports port COS 
        ///       interrupt feature detective items for Data bits.</para>
        /// </summary>
        public Boolean DiCosintSupported
        {
            get
            {
                return (TDioFeatures.getDiCosintSupported(m_nativeObj) == 0) ? false : true;
            }
        }

        /// <summary>
        /// Gets Bool that indicates whether the DIO device supports port Pattern-Match 
        ///        interrupt feature detective items for Data bits.
        /// </summary>
        public Boolean DiPmintSupported
        {
            get
            {
                return (TDioFeatures.getDiPmintSupported(m_nativeObj) == 0) ? false : true;
            }
        }

        /// <summary>
        /// <para>Gets the edge-controlled mode array which DI device supports if the device 
        ///       support D-In interrupt.
        /// </para>
        /// </summary>
        public ActiveSignal[] DiintTriggerEdges
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiintTriggerEdges(m_nativeObj);
                return TArray.ToActiveSignal(ptr, true);
            }
        }
        
        /// <summary>
        /// <para>Gets the mask array for di-interrupt</para>
        /// <para>Among all the SignalCounts channels, If one of the bits is true, 
        ///       the D-In interrupt feature is supported on the corresponding channel.
        /// </para>
        /// </summary>
        public Byte[] DiintOfChannels
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiintOfChannels(m_nativeObj);
                return TArray.ToByte(ptr, true);
            }
        }

        /// <summary>
        /// <para>Gets the mask array for gated di-interrupt</para>
        /// </summary>
        public Byte[] DiintGateOfChannels
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiintGateOfChannels(m_nativeObj);
                return TArray.ToByte(ptr, true);
            }
        }


        /// <summary>
        /// <para>Gets an array of channels to enable the DI_COS_Interrupt feature. 
        ///       One item corresponding to DIO port. Among the 8 bits(DIO channels) of
        ///       a port, If one of the bits is true, the corresponding channel is 
        ///       in charge of detecting change-of-state D-In interrupt attribute.
        ///  </para>
        /// </summary>
        public Byte[] DiCosintOfPorts
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiCosintOfPorts(m_nativeObj);
                return TArray.ToByte(ptr, true);

            }
        }

        /// <summary>
        /// <para>Gets an array of channels to enable the DI_PM_Interrupt feature. 
        ///       One item corresponding to DIO port. Among the 8 bits(DIO channels) of
        ///       a port, If one of the bits is true, the corresponding channel is 
        ///       in charge of detecting PattermMatch D-In interrupt attribute.
        ///  </para>
        /// </summary>
        public Byte[] DiPmintOfPorts
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiPmintOfPorts(m_nativeObj);
                return TArray.ToByte(ptr, true);

            }
        }

        
        /// <summary>
        /// <para>
        /// Gets the source of snap event, 
        /// Events array which device supports.
        /// </para>
        /// </summary>
        public EventId[] DiSnapEventSources
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiSnapEventSources(m_nativeObj);
                return TArray.ToEventId(ptr, true);
            }
        }


        /// <summary>
        /// <para>Gets the channel array, DoDataMask all ports(even if not a port).</para>
        /// <para>one byte for 1-port, Port map to byte[portIndex] </para>
        /// <para>For port programmable case, DoDataMask array is related to PortPrgDirection, 
        ///       each bit map to DIO port each channel. set 0: direction output, 
        ///       set 1: direction input. Direction of unused bits(does not map to any channels) in a port is undefined.</para>
        /// </summary>
        public Byte[] DoDataMask
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDoDataMask(m_nativeObj);
                return TArray.ToByte(ptr, true);
            }
        }


        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public SignalDrop[] DoFreezeSignalSources
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDoFreezeSignalSources(m_nativeObj);
                return TArray.ToSignalDrop(ptr, true);
            }
        }

        
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public MathInterval DoReflectWdtFeedIntervalRange
        {
            get
            {
                MathInterval mi;
                TDioFeatures.getDoReflectWdtFeedIntervalRange(m_nativeObj, out mi);
                return mi;
            }
        }

        /// <summary>
        /// <para>Gets the depository feature of user-defined data value in the hardware memory.</para>
        /// <para>The value in the range could be written into device.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Depository DoPresetValueDepository
        {
            get
            {
                return TDioFeatures.getDoPresetValueDepository(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>DO circit types selectable.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public DoCircuitType[] DoDoCircuitSelectableTypes
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDoCircuitSelectableTypes(m_nativeObj);
                return TArray.ToDoCircuitType(ptr, true);
            }
        }
        

        /// <summary>
        /// <para>Gets the resolution.</para>
        ///   please refer to LordaViaAPI.chm for detail instructions
        /// </summary>
        public Int32 Resolution
        {
            get
            {
                return TDioFeatures.getResolution(m_nativeObj);
            }

        }

        /// <summary>
        /// <para>Gets the data size,the unit is Byte.</para>
        /// </summary>
        public Int32 DataSize
        {
            get
            {
                return TDioFeatures.getDataSize(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>Gets whether the DI supports Buffered DI feature.</para>
        /// </summary>
        public Boolean BufferedDiSupported
        {
            get
            {
                return TDioFeatures.getBufferedDiSupported(m_nativeObj) == 0
                           ? false
                           : true;
            }
        }

        /// <summary>
        /// <para>Gets the buffered-DI sampling methods the device supports.</para>
        /// </summary>
        public SamplingMethod DiSamplingMethod
        {
            get
            {
                return TDioFeatures.getDiSamplingMethod(m_nativeObj);
            }
        }
        /// <summary>
        /// <para> Gets the array of convert clocks that buffered-DI supports.</para>
        ///  <para>For a buffered DI device supports more than one Sample Method,
        ///  you must configure both the BsscMethod and BsscClock specified clock
        ///  sources' parameters if you want to buffered DI works normally.
        /// </para>
        /// <para>
        ///   If device headware does not distinguish 'current sample method' and 'buffered DI',
        ///   the methodSettings corresponding is 'BSSC:SM'. 
        ///   If device reads DI data by buffer memory, no matter DI device supports which BSSCMethod,
        ///   the method settings must be 'BsscMethod=BSSC:MM' and 'ConvertClockRate = 33.333KHz'.
        /// </para>
        /// </summary>
        public SignalDrop[] DiConvertClockSources
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiConvertClockSources(m_nativeObj);
                return TArray.ToSignalDrop(ptr, true);
            }
        }

        /// <summary>
        /// <para>Gets the range of buffered DI convert-clock-rate assigned by
        /// user application software which is supported(≤ifeature.ConvertClockRateMax)</para>
        /// </summary>
        public MathInterval DiConvertClockRange
        {
            get
            {
                MathInterval mi;
                TDioFeatures.getDiConvertClockRange(m_nativeObj, out mi);
                return mi;
            }
        }

        /// <summary>
        /// <para>Gets the count of buffered DI's triggers supported by the DI device,
        /// excluding the trigger used for DI starting.</para>
        /// </summary>
        public int DiTriggerCount
        {
            get
            {
                return TDioFeatures.getDiTriggerCount(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>Gets the buffered DI's trigger retriggerable enabled flag.</para>
        /// </summary>
        public Boolean DiRetriggerable
        {
            get
            {
                return TDioFeatures.getDiRetriggerable(m_nativeObj) == 0
                          ? false
                          : true;
            }
        }

        /// <summary>
        /// <para>Gets a value that indicates whether the device supports buffered DI's
        /// single-shot/start trigger.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool DiTriggerSupported
        {
            // A count of zero means no start trigger. Any positive count means trigger index 0
            // exists.
            get { return (DiTriggerCount == 0) ? false : true; }
        }

        /// <summary>
        /// <para>Gets the array of buffered DI's single-shot/start trigger actions which is supported.</para>
        /// </summary>
        public TriggerAction[] DiTriggerActions
        {
            // Index 0 is the single-shot/start trigger; index 1 is the pause-pattern match
            // trigger.
            get { return getDiTriggerActions(0); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DI's single-shot/start trigger delay setting.</para>
        /// </summary>
        public MathInterval DiTriggerDelayRange
        {
            get { return getDiTriggerDelayRange(0); }
        }

        /// <summary>
        /// <para>Gets the array of buffered DI's single-shot/start trigger sources
        /// which is supported by the device.</para>
        /// </summary>
        public SignalDrop[] DiTriggerSources
        {
            get { return getDiTriggerSources(0); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DI single-shot/start trigger's threshold value 
        /// which is supported.</para>
        /// </summary>
        public ValueRange DiTriggerSourceVrg
        {
            get { return getDiTriggerSourceVrg(0); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DI hysteresis index's maximun. </para>
        /// </summary>
        public double DiTriggerHysteresisIndexMax
        {
            get { return getDiTriggerHysteresisIndexMax(0); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DI hysteresis index's stepping. </para>
        /// </summary>
        public int DiTriggerHysteresisIndexStep
        {
            get { return getDiTriggerHysteresisIndexStep(0); }
        }

        /// <summary>
        /// <para>Gets a value that indicates whether the device supports 
        /// buffered DI's pause-pattern match trigger.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool DiTrigger1Supported
        {
            // Trigger index 1 exists only when the count is at least 2. With a count of 2, indices
            // 0 and 1 are both valid.
            get { return DiTriggerCount > 1; }
        }

       
        /// <summary>
        /// <para>Gets the array of buffered DI's pause-pattern match trigger actions 
        /// which is supported.</para>
        /// </summary>
        public TriggerAction[] DiTrigger1Actions
        {
            // Passes index 1. Check DiTrigger1Supported first, because the device may report only
            // one trigger.
            get { return getDiTriggerActions(1); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DI pause-pattern match trigger 
        /// delay setting.</para>
        /// </summary>
        public MathInterval DiTrigger1DelayRange
        {
            get { return getDiTriggerDelayRange(1); }
        }

        /// <summary>
        /// <para>Gets the array of buffered DI's pause-pattern match trigger 
        /// sources which is supported by the device.</para>
        /// </summary>
        public SignalDrop[] DiTrigger1Sources
        {
            get { return getDiTriggerSources(1); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DI pause-pattern match trigger's 
        /// threshold value which is supported.</para>
        /// </summary>
        public ValueRange DiTrigger1SourceVrg
        {
            get { return getDiTriggerSourceVrg(1); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DI pause-pattern match hysteresis 
        /// index's maximun. </para>
        /// </summary>
        public double DiTrigger1HysteresisIndexMax
        {
            get { return getDiTriggerHysteresisIndexMax(1); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DI pause-pattern match hysteresis 
        /// index's stepping. </para>
        /// </summary>
        public int DiTrigger1HysteresisIndexStep
        {
            get { return getDiTriggerHysteresisIndexStep(1); }
        }

        /// <summary>
        /// Shared by the index-0 and index-1 wrappers. The trigger argument is forwarded to the
        /// native call as it is.
        /// </summary>
        internal TriggerAction[] getDiTriggerActions(int trigger)
        {
            IntPtr ptr = TDioFeatures.getDiTriggerActions(m_nativeObj, trigger);
            return TArray.ToTriggerAction(ptr, true);
        }

        internal MathInterval getDiTriggerDelayRange(int trigger)
        {
            MathInterval mi;
            TDioFeatures.getDiTriggerDelayRange(m_nativeObj, trigger, out mi);
            return mi;
        }

        internal SignalDrop[] getDiTriggerSources(int trigger)
        {
            IntPtr ptr = TDioFeatures.getDiTriggerSources(m_nativeObj, trigger);
            return TArray.ToSignalDrop(ptr, true);
        }

        internal ValueRange getDiTriggerSourceVrg(int trigger)
        {
            return TDioFeatures.getDiTriggerSourceVrg(m_nativeObj, trigger);
        }

        internal double getDiTriggerHysteresisIndexMax(int trigger)
        {
            return TDioFeatures.getDiTriggerHysteresisIndexMax(m_nativeObj, trigger);
        }

        internal int getDiTriggerHysteresisIndexStep(int trigger)
        {
            return TDioFeatures.getDiTriggerHysteresisIndexStep(m_nativeObj, trigger);
        }

        /// <summary>
        /// <para>Gets whether the DO supports Buffered DO feature.</para>
        /// </summary>
        public Boolean BufferedDoSupported
        {
            get
            {
                return TDioFeatures.getBufferedDoSupported(m_nativeObj) == 0
                           ? false
                           : true;
            }
        }

        /// <summary>
        /// <para>Gets the buffered-DO sampling methods the device supports.</para>
        /// </summary>
        public SamplingMethod DoSamplingMethod
        {
            get
            {
                return TDioFeatures.getDoSamplingMethod(m_nativeObj);
            }
        }

        /// <summary>
        /// <para> Gets the array of convert clocks that buffered-DO supports.</para>
        ///  <para>For a buffered DO device supports more than one Sample Method,
        ///  you must configure both the BsscMethod and BsscClock specified clock
        ///  sources' parameters if you want to buffered DO works normally.
        /// </para>
        /// <para>
        ///   If device headware does not distinguish 'current sample method' and 'buffered DO',
        ///   the methodSettings corresponding is 'BSSC:SM'. 
        ///   If device writes DO data by buffer memory, no matter DO device supports which BSSCMethod,
        ///   the method settings must be 'BsscMethod=BSSC:MM' and 'ConvertClockRate = 33.333KHz' .
        /// </para>
        /// </summary>
        public SignalDrop[] DoConvertClockSources
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDoConvertClockSources(m_nativeObj);
                return TArray.ToSignalDrop(ptr, true);
            }
        }

        /// <summary>
        /// <para>Gets the range of buffered DO convert-clock-rate assigned by
        /// user application software which is supported(≤ifeature.ConvertClockRateMax)</para>
        /// </summary>
        public MathInterval DoConvertClockRange
        {
            get
            {
                MathInterval mi;
                TDioFeatures.getDoConvertClockRange(m_nativeObj, out mi);
                return mi;
            }
        }

        /// <summary>
        /// <para>Gets the count of buffered DO's triggers supported by the DO device,
        /// excluding the trigger used for DO starting.</para>
        /// </summary>
        public int DoTriggerCount
        {
            get
            {
                return TDioFeatures.getDoTriggerCount(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>Gets the buffered DO's trigger retriggerable enabled flag.</para>
        /// </summary>
        public Boolean DoRetriggerable
        {
            get
            {
                return TDioFeatures.getDoRetriggerable(m_nativeObj) == 0
                          ? false
                          : true;
            }
        }

        /// <summary>
        /// <para>Gets a value that indicates whether the device supports buffered DO's
        /// single-shot/start trigger.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool DoTriggerSupported
        {
            // Same rule as the DI side: a zero count means no start trigger.
            get { return (DoTriggerCount == 0) ? false : true; }
        }

        /// <summary>
        /// <para>Gets the array of buffered DO's single-shot/start trigger actions which is supported.</para>
        /// </summary>
        public TriggerAction[] DoTriggerActions
        {
            get { return getDoTriggerActions(0); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DO's single-shot/start trigger delay setting.</para>
        /// </summary>
        public MathInterval DoTriggerDelayRange
        {
            get { return getDoTriggerDelayRange(0); }
        }

        /// <summary>
        /// <para>Gets the array of buffered DO's single-shot/start trigger sources
        /// which is supported by the device.</para>
        /// </summary>
        public SignalDrop[] DoTriggerSources
        {
            get { return getDoTriggerSources(0); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DO single-shot/start trigger's threshold value 
        /// which is supported.</para>
        /// </summary>
        public ValueRange DoTriggerSourceVrg
        {
            get { return getDoTriggerSourceVrg(0); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DO hysteresis index's maximun. </para>
        /// </summary>
        public double DoTriggerHysteresisIndexMax
        {
            get { return getDoTriggerHysteresisIndexMax(0); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DO hysteresis index's stepping. </para>
        /// </summary>
        public int DoTriggerHysteresisIndexStep
        {
            get { return getDoTriggerHysteresisIndexStep(0); }
        }

        /// <summary>
        /// <para>Gets a value that indicates whether the device supports 
        /// buffered DO's pause-pattern match trigger.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool DoTrigger1Supported
        {
            // The DO pause-pattern trigger needs a count of at least 2.
            get { return DoTriggerCount > 1; }
        }

        /// <summary>
        /// <para>Gets the array of buffered DO's pause-pattern match trigger actions 
        /// which is supported.</para>
        /// </summary>
        public TriggerAction[] DoTrigger1Actions
        {
            get { return getDoTriggerActions(1); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DO pause-pattern match trigger 
        /// delay setting.</para>
        /// </summary>
        public MathInterval DoTrigger1DelayRange
        {
            get { return getDoTriggerDelayRange(1); }
        }

        /// <summary>
        /// <para>Gets the array of buffered DO's pause-pattern match trigger 
        /// sources which is supported by the device.</para>
        /// </summary>
        public SignalDrop[] DoTrigger1Sources
        {
            get { return getDoTriggerSources(1); }
        }

        /// <summary>
        /// <para>Gets the range of buffered DO pause-pattern match trigger's 
        /// threshold value which is supported.</para>
        /// </summary>
        public ValueRange DoTrigger1SourceVrg
        {
            get { return getDoTriggerSourceVrg(1); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DO pause-pattern match hysteresis 
        /// index's maximun. </para>
        /// </summary>
        public double DoTrigger1HysteresisIndexMax
        {
            get { return getDoTriggerHysteresisIndexMax(1); }
        }

        /// <summary>
        /// <para>Gets the value of buffered DO pause-pattern match hysteresis 
        /// index's stepping. </para>
        /// </summary>
        public int DoTrigger1HysteresisIndexStep
        {
            get { return getDoTriggerHysteresisIndexStep(1); }
        }

        /// <summary>
        /// DO counterpart of getDiTriggerActions, with trigger indices 0 and 1.
        /// </summary>
        internal TriggerAction[] getDoTriggerActions(int trigger)
        {
            IntPtr ptr = TDioFeatures.getDoTriggerActions(m_nativeObj, trigger);
            return TArray.ToTriggerAction(ptr, true);
        }

        internal MathInterval getDoTriggerDelayRange(int trigger)
        {
            MathInterval mi;
            TDioFeatures.getDoTriggerDelayRange(m_nativeObj, trigger, out mi);
            return mi;
        }

        internal SignalDrop[] getDoTriggerSources(int trigger)
        {
            IntPtr ptr = TDioFeatures.getDoTriggerSources(m_nativeObj, trigger);
            return TArray.ToSignalDrop(ptr, true);
        }

        internal ValueRange getDoTriggerSourceVrg(int trigger)
        {
            return TDioFeatures.getDoTriggerSourceVrg(m_nativeObj, trigger);
        }

        internal double getDoTriggerHysteresisIndexMax(int trigger)
        {
            return TDioFeatures.getDoTriggerHysteresisIndexMax(m_nativeObj, trigger);
        }

        internal int getDoTriggerHysteresisIndexStep(int trigger)
        {
            return TDioFeatures.getDoTriggerHysteresisIndexStep(m_nativeObj, trigger);
        }

        /// <obsolete version="1.4.0">
        ///   The member is obsolete. Use DiDataMask, or DoDataMask instead.
        /// </obsolete>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [System.Obsolete("This property is obsolete, use 'DiDataMask' or 'DoDataMask' instead.")]
        public Byte[] DataMask
        {
            get
            {
                // The port direction given at construction decides which mask an obsolete caller
                // gets.
                return m_inputPort ? DiDataMask : DoDataMask;
            }
        }

        /// <obsolete version="1.4.0">
        ///   The member is obsolete. Use 'DiNoiseFilterSupported' instead.
        /// </obsolete>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [System.Obsolete("This property is obsolete, use 'DiNoiseFilterSupported' instead.")]
        public Boolean NoiseFilterSupported
        {
            get
            {
                return this.DiNoiseFilterSupported;
            }
        }
        

        /// <obsolete version="1.4.0">
        ///   The member is obsolete. Use DiNoiseFilterOfChannels part of DIO control.
        /// </obsolete>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [System.Obsolete("This property is obsolete, use 'DiNoiseFilterOfChannels' instead.")]
        public Byte[] NoiseFilterOfChannels
        {
            get
            {
                return this.DiNoiseFilterOfChannels;
            }
        }

        
        /// <obsolete version="1.4.0">
        ///   The member is obsolete. Use DiNoiseFilterBlockTimeRange part of DIO control.
        /// </obsolete>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [System.Obsolete("This property is obsolete, use 'DiNoiseFilterBlockTimeRange' instead.")]
        public MathInterval NoiseFilterBlockTimeRange
        {
            get
            {
                return this.DiNoiseFilterBlockTimeRange;
            }
        }


        /// <obsolete version="1.4.0">
        ///   The member is obsolete. Use DiSnapEventSources of DioFeature.
        /// </obsolete>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("This property is obsolete, use 'DiSnapEventSources' instead.")]
        public Int32[] SnapEventSources
        {
            get
            {
                IntPtr ptr = TDioFeatures.getDiSnapEventSources(m_nativeObj);
                // Reads the same native array as DiSnapEventSources, but converts it to Int32
                // values instead of EventId.
                return TArray.ToInt32(ptr, true);
            }
        }
    }
}
