/*
 * Reports the digital-input capabilities of the owner's device by reading its property store on
 * every access, with nothing cached. List-valued properties are read in two steps: GetLength gives
 * the stored size in bytes, which is divided by the element size to size a buffer, and Get then
 * fills it. A zero length means the feature is absent and yields null rather than an empty array.
 * Integer codes are cast to enums through the static converters, per-channel flags are packed into
 * port bitmaps, and most range getters mark a failed read by setting the interval type to None.
 */
using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Sealed, with an internal constructor, so only code in this assembly builds it, from a
    /// DiCtrlBase owner; every getter reaches the device through m_owner.Module.Property.
    /// </summary>
    public sealed class DiFeatures : DioFeatures
    {
        /// <summary>
        /// Casts each raw byte read from the device to ActiveSignal; used with Array.ConvertAll for
        /// the interrupt trigger edges.
        /// </summary>
        private static Converter<byte, ActiveSignal> s_convertorSignal = delegate(byte x)
        {
            return (ActiveSignal)x;
        };
        /// <summary>
        /// Int-to-SignalDrop cast shared by the convert-clock and scan-clock source lists.
        /// </summary>
        private static Converter<int, SignalDrop> s_convertorSignalDrop = delegate(int x)
        {
            return (SignalDrop)x;
        };
        /// <summary>
        /// Same cast as above, used only for the first trigger's source list.
        /// </summary>
        private static Converter<int, SignalDrop> s_convertorTriggerSourceCore = delegate(int x)
        {
            return (SignalDrop)x;
        };
        /// <summary>
        /// Casts the first trigger's action codes to TriggerAction.
        /// </summary>
        private static Converter<int, TriggerAction> s_convertorTriggerActionCore = delegate(int x)
        {
            return (TriggerAction)x;
        };
        /// <summary>
        /// Same SignalDrop cast, used for the second trigger's source list.
        /// </summary>
        private static Converter<int, SignalDrop> s_convertorTriggerSourceFxCore = delegate(int x)
        {
            return (SignalDrop)x;
        };
        /// <summary>
        /// Same TriggerAction cast, used for the second trigger's action list.
        /// </summary>
        private static Converter<int, TriggerAction> s_convertorTriggerActionFxCore = delegate(int x)
        {
            return (TriggerAction)x;
        };

        internal DiFeatures(DiCtrlBase owner)
            : base(owner)
        {
        }

        public byte[] DataMask
        {
            get
            {
                // Dividing by sizeof(byte), which is 1, leaves the byte length unchanged, so a
                // reported length of 4 gives a 4-byte array.
                int byteCount = m_owner.Module.Property.GetLength(PropertyId.CFG_DiDataMaskOfPorts)/sizeof(byte);
                if (byteCount != 0)
                {
                    byte[] dataMask = new byte[byteCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_DiDataMaskOfPorts, byteCount, dataMask);
                    return dataMask;
                }
                // Null, not an empty array, when the device reports no mask, so callers must check
                // for it.
                return null;
            }
        }

        public bool NoiseFilterSupported
        {
            get
            {
                // Support is judged only by whether the per-channel filter list has any length;
                // its contents are not read.
                int byteCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureNoiseFilterOfChannels);
                return byteCount != 0;
            }
        }
        public byte[] NoiseFilterOfChannels
        {
            get
            {
                // A fresh array is allocated and filled on each call, one byte per reported entry.
                int byteCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureNoiseFilterOfChannels)/sizeof(byte);
                if (byteCount != 0)
                {
                    byte[] filters = new byte[byteCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureNoiseFilterOfChannels, byteCount, filters);
                    return filters;
                }
                return null;
            }
        }
        public MathInterval NoiseFilterBlockTimeRange
        {
            get
            {
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureNoiseFilterBlockTimeRange, out MathInterval range);
                return range;
            }
        }

        /// <summary>
        /// This and the next three support flags test only that the matching per-channel property
        /// has a non-zero length.
        /// </summary>
        public bool DiintSupported
        {
            get
            {
                return m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiintOfChannels) != 0;
            }
        }

        public bool DiintGateSupported
        {
            get
            {
                return m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiintGateOfChannels) != 0;
            }
        }

        public bool DiCosintSupported
        {
            get
            {
                return m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiCosintOfChannels) != 0;
            }
        }

        public bool DiPmintSupported
        {
            get
            {
                return m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiPmintOfChannels) != 0;
            }
        }

        public ActiveSignal[] DiintTriggerEdges
        {
            get
            {
                int byteCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiintTriggerEdges)/sizeof(byte);
                if (byteCount != 0)
                {
                    byte[] edges = new byte[byteCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiintTriggerEdges, byteCount, edges);
                    // Bytes are cast one-to-one into ActiveSignal values, so a 2-byte property
                    // yields two edges.
                    return Array.ConvertAll<byte, ActiveSignal>(edges, s_convertorSignal);
                }
                return null;
            }
        }
        public byte[] DiintOfChannels
        {
            get
            {
                int byteCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiintOfChannels) / sizeof(byte);
                if (byteCount != 0)
                {
                    byte[] datas = new byte[byteCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiintOfChannels, byteCount, datas);
                    return datas;
                }
                return null;
            }
        }
        public byte[] DiintGateOfChannels
        {
            get
            {
                int byteCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiintGateOfChannels) / sizeof(byte);
                if (byteCount != 0)
                {
                    byte[] datas = new byte[byteCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiintGateOfChannels, byteCount, datas);
                    return datas;
                }
                return null;
            }
        }
        public byte[] DiCosintOfPorts
        {
            get
            {
                // The property holds one byte per channel, so its byte length is the channel
                // count; each of those bytes becomes one bit below.
                int bitCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiCosintOfChannels) / sizeof(byte);
                if (bitCount != 0)
                {
                    byte[] bitMaps = new byte[bitCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiCosintOfChannels, bitCount, bitMaps);

                    // Rounds up to whole bytes: 10 channels need (10 + 7) / 8 = 2 bytes.
                    byte[] byteMaps = new byte[(bitCount + 7) / 8];
                    for (int i = 0; i < bitCount; i++)
                    {
                        // Channel i's byte is shifted to bit i % 8 of byte i / 8 and OR-ed in; for
                        // example channel 9 with value 1 sets bit 1 of byte 1, giving byteMaps[1]
                        // = 0x02.
                        byteMaps[i / 8] |= (byte)(bitMaps[i] << i%8);
                    }
                    return byteMaps;
                }
                return null;
            }
        }
        public byte[] DiPmintOfPorts
        {
            get
            {
                // Packs its own per-channel bytes into port bitmaps exactly as DiCosintOfPorts
                // does.
                int bitCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiPmintOfChannels)/sizeof(byte);
                if (bitCount != 0)
                {
                    byte[] bitMaps = new byte[bitCount];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiPmintOfChannels, bitCount, bitMaps);

                    byte[] byteMaps = new byte[(bitCount + 7) / 8];
                    for (int i = 0; i < bitCount; i++)
                    {
                        byteMaps[i / 8] |= (byte)(bitMaps[i] << i % 8);
                    }
                    return byteMaps;
                }
                return null;
            }
        }
        public int[] SnapEventSources
        {
            get
            {
                // The length is in bytes, so dividing by sizeof(int) gives the element count: 12
                // bytes give 3 sources. The sources are returned as raw ints with no enum
                // conversion.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureSnapEventSources) / sizeof(int);
                if (count != 0)
                {
                    int[] sources = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureSnapEventSources, count, sources);
                    return sources;
                }
                return null;
            }
        }

        public bool BufferedDiSupported
        {
            get
            {
                // Buffered input counts as supported when the device lists any convert-clock
                // source; the byte length is compared with zero, not divided.
                int sourceCont = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiConvertClockSources);
                return sourceCont != 0;
            }
        }
        
        public SamplingMethod SamplingMethod
        {
            get
            {
                int method = 0;
                // The device's port scan method code is cast directly to SamplingMethod.
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiPortScanMethod, out method);
                return (SamplingMethod)method;
            }
        }

        public SignalDrop[] ConvertClockSources
        {
            get
            {
                // Same length-to-count rule as SnapEventSources; the ints are then cast to
                // SignalDrop.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiConvertClockSources) / sizeof(int);
                if (count != 0)
                {
                    int[] sources = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiConvertClockSources, count, sources);
                    return Array.ConvertAll<int, SignalDrop>(sources, s_convertorSignalDrop);
                }
                return null;
            }
        }
        
        public MathInterval ConvertClockRange
        {
            get
            {
                MathInterval range;
                // When the read fails, Type is set to None so callers can tell an unavailable
                // range from a real one without seeing the ErrorCode; the other fields keep
                // whatever Get wrote.
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiConvertClockRateRange, out range);
                if (err != ErrorCode.Success)
                    range.Type = MathIntervalType.None;
                return range;
            }
        }

        public bool BurstScanSupported
        {
            get
            {
                // Burst scan counts as supported when any scan-clock source is listed.
                int sourceCount = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiScanClockSources);
                return sourceCount != 0;
            }
        }
        
        public SignalDrop[] ScanClockSources
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiScanClockSources) / sizeof(int);
                if (count != 0)
                {
                    int[] sources = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiScanClockSources, count, sources);
                    return Array.ConvertAll<int, SignalDrop>(sources, s_convertorSignalDrop);
                }
                return null;
            }
        }

        public MathInterval ScanClockRange
        {
            get
            {
                MathInterval range;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiScanClockRateRange, out range);
                // Same failure rule as ConvertClockRange.
                if (err != ErrorCode.Success)
                    range.Type = MathIntervalType.None;
                return range;
            }
        }
        public int ScanCountMax
        {
            get
            {
                int count = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiScanCountMax, out count);
                return count;
            }
        }

        public bool TriggerSupported
        {
            get
            {
                // Goes through TriggerCount, so each call makes a fresh property read; any
                // non-zero count counts as supported.
                return TriggerCount != 0;
            }
        }
        public int TriggerCount
        {
            get
            {
                int count = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggersCount, out count);
                return count;
            }
        }
        public SignalDrop[] TriggerSources
        {
            get
            {
                // The first trigger's source list, read as ints and cast with its own converter.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiTriggerSources) / sizeof(int);
                if (count != 0)
                {
                    int[] sources = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggerSources, count, sources);
                    return Array.ConvertAll<int, SignalDrop>(sources, s_convertorTriggerSourceCore);
                }
                return null;
            }
        }
        public TriggerAction[] TriggerActions
        {
            get
            {
                // The first trigger's action list, read and cast the same way as its sources.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiTriggerActions) / sizeof(int);
                if (count != 0)
                {
                    int[] actions = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggerActions, count, actions);
                    return Array.ConvertAll<int, TriggerAction>(actions, s_convertorTriggerActionCore);
                }
                return null;
            }
        }

        public MathInterval TriggerDelayRange
        {
            get
            {
                MathInterval range;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggerDelayCountRange, out range);
                // Same failure rule as the clock ranges, applied to the trigger delay-count range.
                if (err != ErrorCode.Success)
                    range.Type = MathIntervalType.None;
                return range;
            }
        }
        
        /// <summary>
        /// A second trigger exists when the device reports more than one trigger.
        /// </summary>
        public bool Trigger1Supported
        {
            get
            {
                int count = 0;
                count = TriggerCount;
                if (count > 1)
                {
                    return true;
                }
                return false;
            }
        }

        public SignalDrop[] TriggerSources1
        {
            get
            {
                // The second trigger has its own source, action and delay-range properties, read
                // the same way as the first trigger's.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiTriggerSources1) / sizeof(int);
                if (count != 0)
                {
                    int[] sources = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggerSources1, count, sources);
                    return Array.ConvertAll<int, SignalDrop>(sources, s_convertorTriggerSourceFxCore);
                }
                return null;
            }
        }
        public TriggerAction[] TriggerActions1
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDiTriggerActions1) / sizeof(int);
                if (count != 0)
                {
                    int[] actions = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggerActions1, count, actions);
                    return Array.ConvertAll<int, TriggerAction>(actions, s_convertorTriggerActionFxCore);
                }
                return null;
            }
        }
        public MathInterval TriggerDelayRange1
        {
            get
            {
                MathInterval range;
                // A failed read marks the second trigger's delay range with Type None.
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeatureDiTriggerDelayCountRange1, out range);
                if (err != ErrorCode.Success)
                    range.Type = MathIntervalType.None;
                return range;
            }
        }
    }
}
