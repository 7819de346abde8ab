/*
 * Exposes a device's counter capabilities by reading a native features object on demand. Each
 * property passes the stored handle to a TCntrFeatures call and turns the result into managed
 * values: scalars as ints, flags as nonzero ints turned into bools, ranges through an out
 * MathInterval, and lists either as arrays converted by TArray or as CounterIndexer wrappers that
 * fetch one entry's list when indexed. Nothing is cached, so each read calls into native code
 * again. Trigger properties share three internal helpers keyed by trigger index, and most obsolete
 * members forward to their current names.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// The constructor is internal, so only code in this assembly creates instances, each already
    /// bound to a native handle.
    /// </summary>
    public class CntrFeatures
    {
        /// <summary>
        /// Keeps the handle as given, with no check; a zero handle would be passed unchanged to
        /// every later native call.
        /// </summary>
        internal CntrFeatures(nint nativeFeatures)
        {
            m_nativeObj = nativeFeatures;
        }

		#region public properties

		/// <summary>
		/// Read through a native call on every access, so a local copy avoids repeated calls inside
		/// loops.
		/// </summary>
		public int ChannelCountMax
		{
			get
			{
				return TCntrFeatures.getChannelCountMax(m_nativeObj);
			}
		}

		public int Resolution
		{
			get
			{
				return TCntrFeatures.getResolution(m_nativeObj);
			}
		}
		
		public int DataSize
		{
			get
			{
				return TCntrFeatures.getDataSize(m_nativeObj);
			}
		}

		/// <summary>
		/// Returns a new indexer over the native per-channel capability lists; Capabilities[ch]
		/// then fetches and converts the list for ch when indexed.
		/// </summary>
		public CounterCapabilityIndexer Capabilities 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getCapabilities(m_nativeObj);
				return new CounterCapabilityIndexer(nativeValues);
			}
		}

		/// <summary>
		/// The native call returns an int, and any nonzero value counts as supported.
		/// </summary>
		public bool NoiseFilterSupported
		{
			get
			{
				return TCntrFeatures.getNoiseFilterSupported(m_nativeObj) != 0;
			}
		}

		public byte[] NoiseFilterOfChannels
		{
			get
			{
				nint nCh = TCntrFeatures.getNoiseFilterOfChannels(m_nativeObj);
				return TArray.ToByte(nCh, true);
			}
		}
		
		/// <summary>
		/// Hidden from editor completion by the attribute but still public and callable; the native
		/// call fills the range through the out parameter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MathInterval MeasurementTimeoutRange
		{
			get
			{
				MathInterval measureTimeoutRange;
				TCntrFeatures.getMeasurementTimeoutRange(m_nativeObj, out measureTimeoutRange);
				return measureTimeoutRange;
			}
		}

		#region edge counting features

		/// <summary>
		/// Clock sources come back as an indexer looked up per entry, while the polarity and gate
		/// lists that follow are flat arrays.
		/// </summary>
		public CounterClockSourceIndexer EcClockSources
		{
			get
			{
                nint nativeValues = TCntrFeatures.getEcClockSources(m_nativeObj);
				return new CounterClockSourceIndexer(nativeValues);
			}
		}

		public SignalPolarity[] EcClockPolarities 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getEcClockPolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		public int[] EcGateControlOfChannels 
		{ 
			get 
			{
				nint nCh = TCntrFeatures.getEcGateControlOfChannels(m_nativeObj);
				return TArray.ToInt32(nCh, true);
			}
		}

		public SignalPolarity[] EcGatePolarities 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getEcGatePolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		#endregion

		#region frequency countig features

		/// <summary>
		/// The native int list is converted to FreqMeasureMethod values by TArray.
		/// </summary>
		public FreqMeasureMethod[] FmMethods
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getFmMethods(m_nativeObj);
				return TArray.ToFreqMeasureMethod(nativeValues, true);
			}
		}

		#endregion

		#region one-short features

		/// <summary>
		/// One-shot clock and gate sources use different indexer types, but both cast each native
		/// int to SignalDrop in the same way.
		/// </summary>
		public CounterClockSourceIndexer OsClockSources
		{
			get
			{
                nint nativeValues = TCntrFeatures.getOsClockSources(m_nativeObj);
				return new CounterClockSourceIndexer(nativeValues);
			}
		}

		public SignalPolarity[] OsClockPolarities 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getOsClockPolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		public CounterGateSourceIndexer OsGateSources
		{
			get
			{
                nint nativeValues = TCntrFeatures.getOsGateSources(m_nativeObj);
				return new CounterGateSourceIndexer(nativeValues);
			}
		}

		public SignalPolarity[] OsGatePolarities
		{
			get
			{
                nint nativeValues = TCntrFeatures.getOsGatePolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		public OutSignalType[] OsOutSignals 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getOsOutSignals(m_nativeObj);
				return TArray.ToOutSignalType(nativeValues, true);
			}
		}

		/// <summary>
		/// The obsolete DelayCountRange returns this same value.
		/// </summary>
		public MathInterval OsDelayCountRange
		{
			get
			{
				MathInterval delayCountRange;
				TCntrFeatures.getOsDelayCountRange(m_nativeObj, out delayCountRange);
				return delayCountRange;
			}
		}

		#endregion

		#region timer features

		public int[] TmrGateControlOfChannels 
		{ 
			get 
			{
				nint nCh = TCntrFeatures.getTmrGateControlOfChannels(m_nativeObj);
				return TArray.ToInt32(nCh, true);
			}
		}

		public SignalPolarity[] TmrGatePolarities
		{
			get
			{
                nint nativeValues = TCntrFeatures.getTmrGatePolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		public OutSignalType[] TmrOutSignals 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getTmrOutSignals(m_nativeObj);
				return TArray.ToOutSignalType(nativeValues, true);
			}
		}

		/// <summary>
		/// The obsolete TimerFrequencyRange returns this same value.
		/// </summary>
		public MathInterval TmrFrequencyRange 
		{ 
			get 
			{
				MathInterval frequencyRangeOfTimer;
				TCntrFeatures.getTmrFrequencyRange(m_nativeObj, out frequencyRangeOfTimer);
				return frequencyRangeOfTimer;
			}
		}

		#endregion

		#region pulse-width modulation features

		public CounterCascadeGroup[] PiCascadeGroup
		{
			get
			{
                nint nativeValues = TCntrFeatures.getPiCascadeGroup(m_nativeObj);
				return TArray.ToCounterCascadeGroup(nativeValues, true);
			}
		}

		public int[] PoGateControlOfChannels 
		{ 
			get 
			{
				nint nCh = TCntrFeatures.getPoGateControlOfChannels(m_nativeObj);
				return TArray.ToInt32(nCh, true);
			}
		}

		public SignalPolarity[] PoGatePolarities 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getPoGatePolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		public OutSignalType[] PoOutSignals 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getPoOutSignals(m_nativeObj);
				return TArray.ToOutSignalType(nativeValues, true);
			}
		}

		public MathInterval PoHiPeriodRange
		{
			get
			{
				MathInterval highPeriodRange;
				TCntrFeatures.getPoHiPeriodRange(m_nativeObj, out highPeriodRange);
				return highPeriodRange;
			}
		}

		public MathInterval PoLoPeriodRange
		{
			get
			{
				MathInterval lowPeriodRange;
				TCntrFeatures.getPoLoPeriodRange(m_nativeObj, out lowPeriodRange);
				return lowPeriodRange;
			}
		}

		public MathInterval PoOutCountRange 
		{ 
			get 
			{
				MathInterval outputCountRange;
				TCntrFeatures.getPoOutCountRange(m_nativeObj, out outputCountRange);
				return outputCountRange;
			}
		}

		/// <summary>
		/// Comes from its own native call, separate from the general TriggerCount further down.
		/// </summary>
		public int PoTriggerCount 
		{ 
			get 
			{
				return TCntrFeatures.getPoTriggerCount(m_nativeObj);
			}
		}

		/// <summary>
		/// Wraps the native list in an indexer whose items are cast to SignalDrop.
		/// </summary>
		public CounterTriggerSourceIndexer PoTriggerSources 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getPoTriggerSources(m_nativeObj);
				return new CounterTriggerSourceIndexer(nativeValues);
			}
		}

		public TriggerAction[] PoTriggerActions 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getPoTriggerActions(m_nativeObj);
				return TArray.ToTriggerAction(nativeValues, true);
			}
		}

		public MathInterval PoTriggerDelayRange
		{
			get
			{
				MathInterval triggerDelayRange;
				TCntrFeatures.getPoTriggerDelayRange(m_nativeObj, out triggerDelayRange);
				return triggerDelayRange;
			}
		}

		#endregion

		#region UpDown count features

		/// <summary>
		/// The obsolete CountingTypes returns this same value.
		/// </summary>
		public CountingType[] UdCountingTypes
		{
			get
			{
                nint nativeValues = TCntrFeatures.getUdCountingTypes(m_nativeObj);
				return TArray.ToCountingType(nativeValues, true);
			}
		}

		public int[] UdInitialValues 
		{ 
			get 
			{
				nint initialValues = TCntrFeatures.getUdInitialValues(m_nativeObj);
				return TArray.ToInt32(initialValues, true);
			}		
		}

		/// <summary>
		/// Uses the same native call as the obsolete SnapEventSources, which returns the values as
		/// raw ints instead of EventId.
		/// </summary>
		public EventId[] UdSnapEventSources 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getUdSnapEventSources(m_nativeObj);
				return TArray.ToEventId(nativeValues, true);
			}
		}

		/// <summary>
		/// Filled through the out parameter like the other ranges.
		/// </summary>
		public MathInterval UdValueResetTimes 
		{ 
			get 
			{
				MathInterval resetTimes;
				TCntrFeatures.getUdValueResetTimes(m_nativeObj, out resetTimes);
				return resetTimes;
			}
		}
		#endregion

		#region frequency measurement features

		public int[] CcpGateControlOfChannels
		{ 
			get 
			{
				nint nCh = TCntrFeatures.getCcpGateControlOfChannels(m_nativeObj);
				return TArray.ToInt32(nCh, true);
			}
		}

		public SignalPolarity[] CcpGatePolarities
		{
			get
			{
                nint nativeValues = TCntrFeatures.getCcpGatePolarities(m_nativeObj);
				return TArray.ToSignalPolarity(nativeValues, true);
			}
		}

		public OutSignalType[] CcpOutSignals
		{
			get
			{
                nint nativeValues = TCntrFeatures.getCcpOutSignals(m_nativeObj);
				return TArray.ToOutSignalType(nativeValues, true);
			}
		}

		public MathInterval CcpHiPeriodRange 
		{ 
			get 
			{
				MathInterval highPeriodRange;
				TCntrFeatures.getCcpHiPeriodRange(m_nativeObj, out highPeriodRange);
				return highPeriodRange;
			}
		}

		public MathInterval CcpLoPeriodRange
		{
			get
			{
				MathInterval lowPeriodRange;
				TCntrFeatures.getCcpLoPeriodRange(m_nativeObj, out lowPeriodRange);
				return lowPeriodRange;
			}
		}

		public MathInterval CcpOutCountRange 
		{ 
			get 
			{
				MathInterval outputCountRange;
				TCntrFeatures.getCcpOutCountRange(m_nativeObj, out outputCountRange);
				return outputCountRange;
			}
		}

        /// <summary>
        /// Any nonzero native result means supported.
        /// </summary>
        public bool CcpDataCtrlCodeSupported
        {
            get
            {
                return TCntrFeatures.getCcpDataCtrlCodeSupported(m_nativeObj) != 0;
            }
        }
		#endregion

		#region asynchronous communication features

		/// <summary>
		/// Each list in this group is a flat array converted by the matching TArray helper.
		/// </summary>
		public CodingType[] AbsCodingTypes 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getAbsCodingTypes(m_nativeObj);
				return TArray.ToCodingType(nativeValues, true);
			}
		}

		public Baudrate[] AbsBaudrates 
		{ 
			get 
			{
				nint nativeValues = TCntrFeatures.getAbsBaudrates(m_nativeObj);
				return TArray.ToBaudrate(nativeValues, true);
			}
		}

		public ErrorRetType[] AbsErrorRetTypes 
		{ 
			get 
			{
                nint nativeValues = TCntrFeatures.getAbsErrorRetTypes(m_nativeObj);
				return TArray.ToErrorRetType(nativeValues, true);
			}
		}

		public OutSignalType[] AbsOutSignals 
		{ 
			get 
			{
				nint nativeValues = TCntrFeatures.getAbsOutSignals(m_nativeObj);
				return TArray.ToOutSignalType(nativeValues, true);
			}
		}

		public ActiveSignal[] AbsLatchSignalEdges 
		{ 
			get 
			{
				nint nativeValues = TCntrFeatures.getAbsLatchSignalEdges(m_nativeObj);
				return TArray.ToActiveSignal(nativeValues, true);
			}
		}

		#endregion

		/// <summary>
		/// Only trigger indexes 0 and 1 have properties below; other indexes are reachable only
		/// through the internal helpers.
		/// </summary>
		public int TriggerCount 
		{ 
			get 
			{
				return TCntrFeatures.getTriggerCount(m_nativeObj);
			}
		}

		/// <summary>
		/// Trigger index 0; the Trigger1 properties pass index 1 to the same helpers.
		/// </summary>
		public SignalDrop[] TriggerSources 
		{ 
			get 
			{
				return getTriggerSources(0);
			}
		}

		public TriggerAction[] TriggerActions 
		{ 
			get 
			{
				return getTriggerActions(0);
			}
		}

		public MathInterval TriggerDelayRange
		{
			get
			{
				return getTriggerDelayRange(0);
			}
		}

		/// <summary>
		/// Index 1 through the same helpers as the index-0 properties above.
		/// </summary>
		public SignalDrop[] Trigger1Sources 
		{ 
			get 
			{
				return getTriggerSources(1);
			}
		}

		public TriggerAction[] Trigger1Actions 
		{ 
			get 
			{
				return getTriggerActions(1);
			}
		}

		public MathInterval Trigger1DelayRange
		{
			get
			{
				return getTriggerDelayRange(1);
			}
		}


        /// <summary>
        /// Each counter mode's sample clock sources come from a separate native call but share one
        /// indexer type.
        /// </summary>
        public CounterClockSourceIndexer EcSampleClockSources
        {
            get
            {
                nint nativeValues = TCntrFeatures.getEcSampleClockSources(m_nativeObj);
                return new CounterClockSourceIndexer(nativeValues);
            }
        }

        public CounterClockSourceIndexer PiSampleClockSources
        {
            get
            {
                nint nativeValues = TCntrFeatures.getPiSampleClockSources(m_nativeObj);
                return new CounterClockSourceIndexer(nativeValues);
            }
        }

        public CounterClockSourceIndexer PoSampleClockSources
        {
            get
            {
				nint nativeValues = TCntrFeatures.getPoSampleClockSources(m_nativeObj);
                return new CounterClockSourceIndexer(nativeValues);
            }
        }

        public CounterClockSourceIndexer UdSampleClockSources
        {
            get
            {
                nint nativeValues = TCntrFeatures.getUdSampleClockSources(m_nativeObj);
                return new CounterClockSourceIndexer(nativeValues);
            }
        }

        /// <summary>
        /// A single range, not split by mode like the source lists above.
        /// </summary>
        public MathInterval SampleClockRange
        {
            get
            {
                MathInterval sampleClockRange;
                TCntrFeatures.getSampleClockRange(m_nativeObj, out sampleClockRange);
                return sampleClockRange;
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// The trigger index goes straight to the native call with no range check here.
        /// </summary>
        internal SignalDrop[] getTriggerSources(int trigger)
		{
            nint nativeValues = TCntrFeatures.getTriggerSources(m_nativeObj, trigger);
			return TArray.ToSignalDrop(nativeValues, true);
		}

		internal TriggerAction[] getTriggerActions(int trigger)
		{
            nint nativeValues = TCntrFeatures.getTriggerActions(m_nativeObj, trigger);
			return TArray.ToTriggerAction(nativeValues, true);
		}
		
		/// <summary>
		/// Fills a MathInterval through the native out parameter for the given trigger index.
		/// </summary>
		internal MathInterval getTriggerDelayRange(int trigger)
		{
			MathInterval triggerDelayRange;
			TCntrFeatures.getTriggerDelayRange(m_nativeObj, trigger, out triggerDelayRange);
			return triggerDelayRange;
		}

		#endregion

		#region obsolete features

		/// <summary>
		/// Still reads the native range, although marked obsolete and hidden from designers and
		/// editors.
		/// </summary>
		[Obsolete("This property is obsolete, do not use it any more.")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public MathInterval NoiseFilterBlockTimeRange
		{
			get
			{
				MathInterval range;
				TCntrFeatures.getNoiseFilterBlockTimeRange(m_nativeObj, out range);
				return range;
			}
		}

		/// <summary>
		/// This property is obsolete, use 'OsDelayCountRange' instead.
		/// </summary>
		[Obsolete("This property is obsolete, use 'OsDelayCountRange' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public MathInterval DelayCountRange
		{
            // Returns the same native value as OsDelayCountRange.
            get { return OsDelayCountRange; }
		}

		/// <summary>
		/// This property is obsolete, use 'TmrFrequencyRange' instead.
		/// </summary>
		[Obsolete("This property is obsolete, use 'TmrFrequencyRange' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public MathInterval TimerFrequencyRange
		{
            get { return TmrFrequencyRange; }
		}

        /// <summary>
        /// This property is obsolete, use 'PiCascadeGroup' instead.
        /// </summary>
		[Obsolete("This property is obsolete, use 'PiCascadeGroup' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        private CounterCascadeGroup[] PwmCascadeGroup
		{
            get { return PiCascadeGroup; }
		}

        /// <summary>
        /// This property is obsolete, use 'PoHiPeriodRange' instead.
        /// </summary>
        [Obsolete("This property is obsolete, use 'PoHiPeriodRange' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public MathInterval HiPeriodRange
		{
            get { return PoHiPeriodRange; }
		}

        /// <summary>
        /// This property is obsolete, use 'PoLoPeriodRange' instead.
        /// </summary>
		[Obsolete("This property is obsolete, use 'PoLoPeriodRange' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public MathInterval LoPeriodRange
		{
            get { return PoLoPeriodRange; }
		}

		[Obsolete("This property is obsolete, use 'UdCountingTypes' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public CountingType[] CountingTypes
		{
            get { return UdCountingTypes; }
		}

		/// <summary>
		/// This property is obsolete, use 'UdInitialValues' instead.
		/// </summary>
		[Obsolete("This property is obsolete, use 'UdInitialValues' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public int[] InitialValues
		{
            get { return UdInitialValues; }
		}

		/// <summary>
		/// Returns ints from the same native list that UdSnapEventSources converts to EventId.
		/// </summary>
		[Obsolete("This property is obsolete, use 'UdSnapEventSources' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int[] SnapEventSources
		{
			get
			{
                nint nCh = TCntrFeatures.getUdSnapEventSources(m_nativeObj);
				return TArray.ToInt32(nCh, true);
			}
		}

		[Obsolete("This property is obsolete, do not use it any more.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public bool OneShotEventSupported
		{
			get
			{
				// A constant false with no native call, so any check on it finds the event
				// unsupported; the two properties below behave the same way.
				return false;
			}
		}

		[Obsolete("This property is obsolete, do not use it any more.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public bool TimerEventSupported
		{
			get
			{
				return false;
			}
		}

		[Obsolete("This property is obsolete, do not use it any more.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public bool OverflowEventSupported
		{
			get
			{
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Native features handle used by every getter; nothing in this class frees it, so it must
		/// stay valid for as long as the object is used.
		/// </summary>
		private nint m_nativeObj;

    }

    #region counter index

    /// <summary>
    /// Base for the list wrappers: holds a native indexer handle and a converter that turns each
    /// native int into T.
    /// </summary>
    public class CounterIndexer<T>
    {
        /// <summary>
        /// Protected, so only subclasses create instances, each supplying its own conversion.
        /// </summary>
        protected CounterIndexer(nint nativeIndexer, Converter<int, T> converter)
        {
            m_nativeObj = nativeIndexer;
            m_converter = converter;
        }
        ~CounterIndexer()
        {
        }

		#region public property

		/// <summary>
		/// Count reported by the native indexer, read on every access.
		/// </summary>
		public int Length
		{
			get
			{
				return TCounterIndexer.getLength(m_nativeObj);
			}
		}

		/// <summary>
		/// Fetches the native list for one index and converts each element with the stored
		/// converter; the index is not checked here.
		/// </summary>
		public T[] this[int channel]
		{ 
			get
			{
                // With CounterClockSourceIndexer the converter casts each int, so a native value
                // of 3 becomes (SignalDrop)3.
                nint nativeArray = TCounterIndexer.getItem(m_nativeObj, channel);
				return TArray.ToEnum(nativeArray, true, m_converter);
			}
		}
		
		#endregion

		private nint m_nativeObj;
        private Converter<int, T> m_converter;
    }

	/// <summary>
	/// Converts each native int to CounterCapability by a plain cast, with no check that the value
	/// is defined.
	/// </summary>
	public class CounterCapabilityIndexer : CounterIndexer<CounterCapability>
	{
        public CounterCapabilityIndexer(nint nativeIndexer)
            : base(nativeIndexer, delegate(int x) { return (CounterCapability)x; })
		{ }
	}

    /// <summary>
    /// This indexer and the two below use the same SignalDrop cast; only their type names differ,
    /// which keeps clock, gate and trigger source lists apart at compile time.
    /// </summary>
    public class CounterClockSourceIndexer : CounterIndexer<SignalDrop>
    {
        public CounterClockSourceIndexer(nint nativeIndexer)
            : base(nativeIndexer, delegate(int x) { return (SignalDrop)x; })
        { }
    }

    public class CounterGateSourceIndexer : CounterIndexer<SignalDrop>
    {
        public CounterGateSourceIndexer(nint nativeIndexer)
            : base(nativeIndexer, delegate(int x) { return (SignalDrop)x; })
        { }
    }

    public class CounterTriggerSourceIndexer : CounterIndexer<SignalDrop>
    {
        public CounterTriggerSourceIndexer(nint nativeIndexer)
            : base(nativeIndexer, delegate(int x) { return (SignalDrop)x; })
        { }
    }

    #endregion
}
