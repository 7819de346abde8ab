namespace Automation.LordaVia
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Contains a set of readonly properties that an analog input module supports.
    /// </summary>
    /// <remarks>
    /// For a particular DAQ module, some features are fixed and can't be changed, for example the
    /// logic value range supported; and other features can be configurable, such as the valid
    /// channel range, conversion clock source and rate.
    /// </remarks>
    public sealed class AiFeatures
    {
        private AiFeatures()
        {
        }
        /// <summary>
        /// Constructor function to initialize the access of class AiFeature
        /// </summary>
        /// <param name="owner">An instance of AD conversion</param>
        internal AiFeatures(AiCtrlBase owner)
        {
            m_owner = owner; //get the object AiCtrlBase for AI initialization
        }
        /// <summary>
        /// Get the resolution base of current module, in unit of bit.
        /// </summary>
        public int Resolution
        {
            get
            {
                int value = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureResolutionInBit, out value); // get the resolution in BIT
                return value;   //return the reolution value in BIT
            }
        }
        /// <summary>
        /// Get the sample element size of current module, in unit of byte.
        /// </summary>
        /// <remarks>
        /// For a 3-byte data product, this property reports 4.
        /// </remarks>
        public int DataSize
        {
            get
            {
                int value = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDataSize, out value);
                return value;
            }
        }
        /// <summary>
        /// Get the sample element data mask of current module.
        /// </summary>
        /// <remarks>
        /// it means significant part of the sample if the DataLength property is 2, it gets 0xFFF0.
        /// </remarks>
        public int DataMask
        {
            get
            {
                int value = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDataMask, out value);
                return value;
            }
        }
        /// <summary>
        /// Get the number of all valid analog input channels.
        /// </summary>
        /// <remarks>
        /// For some modules, the number of single-ended analog input channel and the number of 
        /// differential analog channel aren't fixed, which can be configured by different switch 
        /// position, so this attribute indicates the constant maximal channel number that the
        /// module supports.
        /// </remarks>
        public int ChannelCountMax
        {
            get
            {
                int value = 0;
                // The property holds the highest channel index, not the count, so one is added; a
                // reported maximum of 15 gives 16 channels. On failure the value stays 0 and is
                // not incremented.
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelNumberMax, out value) == ErrorCode.Success)
                {
                    value++;
                }
                return value;
            }
        }
        /// <summary>
        /// Get the channel connection type of all channels.
        /// </summary>
        /// <remarks>
        /// For some modules, its channel types are variable, such as PCI-9817,9812,and so on.
        /// </remarks>
        public AiChannelType ChannelType
        {
            get
            {
                int value = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelConnectionType, out value);
                return (AiChannelType)value;
            }
        }
        /// <summary>
        /// Indicates whether or not all channels must be in the same value range setting.
        /// </summary>
        [Description("Indicates whether or not all channels must be in the " +
            "same value range setting")]
        public bool OverallValueRange
        {
            get
            {
                int value = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureOverallVrgType, out value);
                // Any nonzero value from the module counts as true.
                return !(value == 0);
            }
        }
        /// <summary>
        /// Determines if the module support thermocouple
        /// </summary>
        public bool ThermoSupported
        {
            get
            {
                // ValueRanges returns null when the module lists no ranges, which is why the null
                // check below is needed.
                ValueRange[] ranges = this.ValueRanges;
                if (ranges != null)
                {
                    foreach (ValueRange range in ranges)
                    {
                        // This relies on every thermocouple range lying in one contiguous block of
                        // the ValueRange enum, from ThermocoupleJ to Thermocouplen_250to1300; a
                        // thermocouple value added outside that block would not be detected.
                        if (range >= ValueRange.ThermocoupleJ && range <= ValueRange.Thermocouplen_250to1300)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Gets the valid value ranges to which an analog input channel can be set.
        /// </summary>
        public ValueRange[] ValueRanges
        {
            get
            {
                // GetLength reports bytes and each element is a 4-byte int, so dividing by 4 gives
                // the element count; for example 24 bytes means 6 value ranges.
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureVrgTypes) / 4;
                if (length > 0)
                {
                    int[] temp = new int[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureVrgTypes, length, temp);
                    return Array.ConvertAll<int, ValueRange>(temp, delegate(int x)  //int convet to enum
                    { 	
			            return (ValueRange)x;
		            });
                }
                // Null, not an empty array, is returned when the module reports no value ranges,
                // so callers must check for null before iterating.
                return null;
            }
        }
        /// <summary>
        /// Determines if the module supports to detect thermocouple burnout.
        /// </summary>
        public bool BurnoutDetectSupported
        {
            get
            {
                // Support is inferred from the return-type list being non-empty rather than read
                // from a dedicated flag.
                return !(m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureBurnDetectedReturnTypes) == 0);
            }
        }
        /// <summary>
        /// Get return types that burnout detection of thermocouple can get.
        /// </summary>
        public BurnoutRetType[] BurnoutReturnTypes
        {
            get
            {
                int length_2 = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureBurnDetectedReturnTypes) / 4;
                if (length_2 > 0)
                {
                    int[] temp = new int[length_2];
                    m_owner.Module.Property.Get(PropertyId
                        .CFG_FeatureBurnDetectedReturnTypes, length_2, temp);
                    return Array.ConvertAll<int, BurnoutRetType>(temp, delegate(int x)
                    {
                        return (BurnoutRetType)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Determines the channels of CJC (cold junction compensation)
        /// </summary>
        public int[] CjcChannels
        {
            get
            {
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureCjcChannels) / 4;
                if (length > 0)
                {
                    int[] temp = new int[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureCjcChannels, length, temp);
                    return temp;
                }
                return null;
            }
        }
        /// <summary>
        /// Determine whether or not the current module support scan feature.
        /// </summary>
        public bool BufferedAiSupported
        {
            get
            {
                 // Buffered acquisition is treated as supported exactly when at least one
                 // conversion clock source is listed.
                 return !(m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureConvertClockSources) == 0);
            }
        }
        /// <summary>
        /// Get the sampling method, scan or simutaneous.
        /// </summary>
        public SamplingMethod SamplingMethod
        {
            get
            {
                int value = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelScanMethod, out value);
                return (SamplingMethod)value;
            }
        }
        /// <summary>
        /// Get or set the channel scan base at by the hardware when a scan operation is enabled. 
        /// One means the module starts scan operation at channel 0.
        /// </summary>
        public int ChannelStartBase
        {
            get
            {
                // The default of 1 is overwritten by the out argument even if the read fails, so
                // it is not a fallback value.
                int value = 1;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanChannelStartBase, out value);
                return value;
            }
        }
        /// <summary>
        /// Get the  channel scan count base of the module.
        /// </summary>
        public int ChannelCountBase
        {
            get
            {
                int value = 1;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanChannelCountBase, out value);
                return value;
            }
        }
        /// <summary>
        /// Get the sources of conversion clock that the module support.
        /// </summary>
        public SignalDrop[] ConvertClockSources
        {
            get
            {
                int num = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureConvertClockSources) / 4;
                if (num > 0)
                {
                    int[] iarray = new int[num];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureConvertClockSources, num, iarray);
                    return Array.ConvertAll<int, SignalDrop>(iarray, delegate(int x) 
                    { 
                        return (SignalDrop)x; 
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Get the controllable range of conversion clock rate.
        /// </summary>
        public MathInterval ConvertClockRange
        {
            get
            {   MathInterval interval;
                // When the range cannot be read, the interval is still returned but its Type is
                // set to LeftOpenInf, so callers can tell it holds no valid bounds.
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureConvertClockRateRange, out interval) != ErrorCode.Success)
                {
                    interval.Type = MathIntervalType.LeftOpenInf;
                }
                return interval;
            }
        }
        /// <summary>
        /// Determines whether or not scan mode is supported.
        /// </summary>
        public bool BurstScanSupported
        {
            get
            {
                // Burst scan is treated as supported exactly when at least one scan clock source
                // is listed.
                return !(m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureScanClockSources) == 0);
            }
        }
        /// <summary>
        /// Get the sources of scan clock that the modules support.
        /// </summary>
        public SignalDrop[] ScanClockSources
        {
            get
            {
                int num = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureScanClockSources) / 4;
                if (num > 0)
                {
                    int[] iarray = new int[num];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanClockSources, num, iarray);
                    return Array.ConvertAll<int, SignalDrop>(iarray, delegate(int x)
                    {
                        return (SignalDrop)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Get the controllable range of scan clock rate.
        /// </summary>
        public MathInterval ScanClockRange
        {
            get
            {   MathInterval interval;
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanClockRateRange, out interval) != ErrorCode.Success)
                {
                    interval.Type = MathIntervalType.LeftOpenInf;
                }
                return interval;
            }
        }
        /// <summary>
        /// Get the maximal value of scan count.
        /// </summary>
        public int ScanCountMax
        {
            get
            {
                int value;
                // The value is not checked against the error code, so a failed read is
                // indistinguishable from a real value.
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanCountMax, out value);
                return value;
            }
        }
        /// <summary>
        /// Determines whether or not triggering acquisition is supported.
        /// </summary>
        public bool TriggerSupported
        {
            get
            {
                // Zero triggers, including a failed read that leaves the count at 0, means
                // triggering is unsupported.
                return !(this.TriggerCount == 0);
            }
        }
        /// <summary>
        /// Get the trigger count of the specified module.
        /// </summary>
        /// <remarks>
        /// Most modules have one trigger per device, but there are some device like ADS2000 which have multiple
        /// triggers, in this case, the indexer property 'Trigger'(with a integer index) should be used to access the
        /// specific trigger. 
        /// </remarks>
        public int TriggerCount
        {
            get
            {
                int value;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggersCount, out value);
                return value;
            }
        }
        /// <summary>
        /// Get the sources of triggering.
        /// </summary>
        public SignalDrop[] TriggerSources
        {
            get
            {
                int num = m_owner.Module.Property.GetLength(PropertyId
                    .CFG_FeatureTriggerSources) / 4;
                if (num > 0)
                {
                    int[] iarray = new int[num];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerSources, num, iarray);
                    return Array.ConvertAll<int, SignalDrop>(iarray, delegate(int x)
                    {
                        return (SignalDrop)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Get the trigger actions that the module support.
        /// </summary>
        public TriggerAction[] TriggerActions
        {
            get
            {
                int length = m_owner.Module.Property.GetLength(PropertyId
                    .CFG_FeatureTriggerActions) / 4;
                if (length > 0)
                {
                    int[] temp = new int[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerActions, length, temp);
                    return Array.ConvertAll<int, TriggerAction>(temp, delegate(int x)
                    {
                        return (TriggerAction)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Get the available value range of post trigger of count.
        /// </summary>
        public MathInterval TriggerDelayRange
        {
            get
            {
                MathInterval interval;
                // As with the clock ranges, a failed read leaves the interval marked LeftOpenInf
                // rather than throwing.
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerDelayCountRange, out interval) != ErrorCode.Success)
                {
                    interval.Type = MathIntervalType.LeftOpenInf;
                }
                return interval;
            }
        }
        /// <summary>
        /// Determines wether or not second trigger is supported.
        /// </summary>
        public bool Trigger1Supported 
        {
            get
            {
                // The second trigger exists only when the module reports at least two triggers.
                return this.TriggerCount > 1;
            }
        }
        /// <summary>
        /// Get the sources of second triggering.
        /// </summary>
        public SignalDrop[] Trigger1Sources
        {
            get
            {
                int num = m_owner.Module.Property.GetLength(PropertyId
                    .CFG_FeatureTriggerSources1) / 4;
                if (num > 0)
                {
                    int[] iarray = new int[num];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerSources1, num, iarray);
                    return Array.ConvertAll<int, SignalDrop>(iarray, delegate(int x)
                    {
                        return (SignalDrop)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Get the second trigger actions that the module support.
        /// </summary>
        public TriggerAction[] Trigger1Actions
        {
            get
            {
                int num = m_owner.Module.Property.GetLength(PropertyId
                    .CFG_FeatureTriggerActions1) / 4;
                if (num > 0)
                {
                    int[] iarray = new int[num];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerActions1, num, iarray);
                    return Array.ConvertAll<int, TriggerAction>(iarray, delegate(int x)
                    {
                        return (TriggerAction)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Get the valid range of the post triggring count of the second trigger.
        /// </summary>
        public MathInterval Trigger1DelayRange
        {
            get
            {
                MathInterval interval;
                // A failed read marks the second trigger's delay range LeftOpenInf, the same way
                // as the first trigger.
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerDelayCountRange1, out interval) != ErrorCode.Success)
                {
                    interval.Type = MathIntervalType.LeftOpenInf;
                }
                return interval;
            }
        }

        #region Fields

        private AiCtrlBase m_owner;

        #endregion
    }
}
