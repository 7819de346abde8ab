/*
 * Reports the digital I/O capabilities of a device by querying the property store of the owning
 * control's Module on every access, with nothing cached. DioFeatures answers questions shared by
 * input and output from the per-port type list, the port count and the highest channel number.
 * DoFeatures adds output-only data: data masks, freeze and clock sources, scan limits and two sets
 * of trigger settings. Array-valued queries first ask GetLength for the property's size, allocate
 * that many elements and then fetch them, returning null when the device reports a zero length.
 * Most range queries that fail are marked by setting the returned interval's Type to 10.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace Automation.LordaVia
{
    #region Features
    
    public class DioFeatures
    {
        /// <summary>
        /// Control whose Module supplies the property store. It is set once by the internal
        /// constructor and read by every query here and in DoFeatures.
        /// </summary>
        protected DioCtrlBase m_owner;

        /// <summary>
        /// Private, so an instance can only be made by passing an owning control.
        /// </summary>
        private DioFeatures() { }

        internal DioFeatures(DioCtrlBase owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// True when at least one port reports PROG, CONFIG or IO as its type. False when no port
        /// does, or when the port type list is empty.
        /// </summary>
        public bool PortProgrammable
        {
            get
            {
                bool progPortFound = false;
                // Dividing by 1 treats the returned length as a count of one-byte entries, one per
                // port.
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeaturePortsType) / 1;
                if (length != 0)
                {
                    byte[] portTypes = new byte[length];

                    m_owner.Module.Property.Get(PropertyId.CFG_FeaturePortsType, length, portTypes);

                    // The loop condition ends the scan at the first matching port, so later
                    // entries are not examined.
                    for (int i = 0; (!progPortFound) && (i < length); i++)
                    {
                        progPortFound = (portTypes[i] == (byte)PortType.PROG || portTypes[i] == (byte)PortType.CONFIG || portTypes[i] == (byte)PortType.IO);
                    }
                }
                return progPortFound;
            }
        }

        /// <summary>
        /// The result of Get is not checked, so whatever value it writes is returned.
        /// </summary>
        public int PortCount
        {
            get
            {
                int portCount = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeaturePortsCount, out portCount);
                return portCount;
            }
        }

        /// <summary>
        /// Returns the raw per-port type bytes, one per port, or null when the device reports no
        /// port types.
        /// </summary>
        public byte[] PortsType
        {
            get
            {
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeaturePortsType) / 1;
                if (length != 0)
                {
                    byte[] portTypes = new byte[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeaturePortsType, length, portTypes);
                    return portTypes;
                }
                return null;
            }
        }

        /// <summary>
        /// True if any port is not output-only. A list made entirely of DO entries, or an empty
        /// list, gives false. For the types DO, DI it returns true at the second port.
        /// </summary>
        public bool DiSupported
        {
            get
            {
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeaturePortsType) / 1;
                if (length != 0)
                {
                    byte[] portTypes = new byte[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeaturePortsType, length, portTypes);

                    for (int i = 0; i < length; i++)
                    {
                        if (portTypes[i] != (byte)PortType.DO)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Mirror of DiSupported: true if any port is not input-only. False for an empty list or
        /// for one made only of DI entries.
        /// </summary>
        public bool DoSupported
        {
            get
            {
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeaturePortsType) / 1;
                if (length != 0)
                {
                    byte[] portTypes = new byte[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeaturePortsType, length, portTypes);

                    for (int i = 0; i < length; i++)
                    {
                        if (portTypes[i] != (byte)PortType.DI)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Turns the highest channel number into a count, so a reported maximum of 7 becomes 8.
        /// When Get does not return Success, the value it wrote is returned without the increment.
        /// </summary>
        public int ChannelCountMax
        {
            get
            {
                int channelMax = 0;
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelNumberMax, out channelMax) == ErrorCode.Success)
                {
                    channelMax++;
                }

                return channelMax;
            }
        }
    }

    /// <summary>
    /// Output-side capabilities. Its constructor takes only a DoCtrlBase owner, so every query
    /// reads the output properties of that control's module.
    /// </summary>
    public sealed class DoFeatures : DioFeatures
    {
        internal DoFeatures(DoCtrlBase owner) : base(owner) { }

        /// <summary>
        /// One mask byte per port, read as a byte-length property. Null when the device reports
        /// none.
        /// </summary>
        public byte[] DataMask
        {
            get
            {
                int maskLength = m_owner.Module.Property.GetLength(PropertyId.CFG_DoDataMaskOfPorts) / 1;
                if (maskLength != 0)
                {
                    byte[] dataMask = new byte[maskLength];
                    m_owner.Module.Property.Get(PropertyId.CFG_DoDataMaskOfPorts, maskLength, dataMask);
                    return dataMask;
                }
                return null;
            }
        }

        public SignalDrop[] DoFreezeSignalSources
        {
            get
            {
                // Dividing by 4 turns the byte length into a count of 32-bit entries. Each int is
                // then cast to the SignalDrop enum.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoFreezeSignalSources) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoFreezeSignalSources, count, flags);
                    Converter<int, SignalDrop> arrayConverter = (int x) => (SignalDrop)x;
                    return Array.ConvertAll<int, SignalDrop>(flags, arrayConverter);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the interval as Get wrote it. Unlike the clock and trigger ranges below, a
        /// failed read is not marked here.
        /// </summary>
        public MathInterval DoReflectWdtFeedIntervalRange
        {
            get
            {
                MathInterval count;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoReflectWdtFeedIntervalRange, out count);
                return count;
            }
        }

        /// <summary>
        /// Any non-zero length for the convert clock source list counts as buffered output support.
        /// The length is not divided, because only zero matters.
        /// </summary>
        public bool BufferedDoSupported
        {
            get
            {
                int cnt = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoConvertClockSources);

                return (cnt != 0);
            }
        }

        /// <summary>
        /// Casts the device's scan method number to SamplingMethod. The Get result is not checked.
        /// </summary>
        public SamplingMethod SamplingMethod
        {
            get
            {
                int method = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoPortScanMethod, out method);
                return (SamplingMethod)method;
            }
        }

        public SignalDrop[] ConvertClockSources
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoConvertClockSources) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoConvertClockSources, count, flags);
                    Converter<int, SignalDrop> arrayConverter = (int x) => (SignalDrop)x;
                    return Array.ConvertAll<int, SignalDrop>(flags, arrayConverter);
                }
                return null;
            }
        }

        /// <summary>
        /// When the rate range cannot be read, the interval is returned with Type set to 10. Its
        /// other fields keep what Get wrote.
        /// </summary>
        public MathInterval ConvertClockRange
        {
            get
            {
                MathInterval count;
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoConvertClockRateRange, out count) != ErrorCode.Success)
                {
                    count.Type = 10;
                }

                return count;
            }
        }

        /// <summary>
        /// Burst scan support is taken from a non-empty scan clock source list.
        /// </summary>
        public bool DoBurstScanSupported
        {
            get
            {
                int cnt = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoScanClockSources);

                return (cnt != 0);
            }
        }

        public SignalDrop[] ScanClockSources
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoScanClockSources) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoScanClockSources, count, flags);
                    Converter<int, SignalDrop> arrayConverter = (int x) => (SignalDrop)x;
                    return Array.ConvertAll<int, SignalDrop>(flags, arrayConverter);
                }
                return null;
            }
        }

        public MathInterval ScanClockRange
        {
            get
            {
                MathInterval count;
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoScanClockRateRange, out count) != ErrorCode.Success)
                {
                    count.Type = 10;
                }
                return count;
            }
        }

        public int ScanCountMax
        {
            get
            {
                int count = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoScanCountMax, out count);
                return count;
            }
        }

        /// <summary>
        /// Derived from TriggerCount, so each access queries the device. It is false when the count
        /// read is 0.
        /// </summary>
        public bool TriggerSupported
        {
            get
            {
                return (TriggerCount != 0);
            }
        }

        public int TriggerCount
        {
            get
            {
                int count = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggersCount, out count);
                return count;
            }
        }

        public SignalDrop[] TriggerSources
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoTriggerSources) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggerSources, count, flags);
                    Converter<int, SignalDrop> arrayConverter = (int x) => (SignalDrop)x;
                    return Array.ConvertAll<int, SignalDrop>(flags, arrayConverter);
                }
                return null;
            }
        }

        /// <summary>
        /// Same pattern as the source lists: byte length divided by 4, with each entry cast to
        /// TriggerAction.
        /// </summary>
        public TriggerAction[] TriggerActions
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoTriggerActions) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggerActions, count, flags);
                    Converter<int, TriggerAction> arrayConverter = (int x) => (TriggerAction)x;
                    return Array.ConvertAll<int, TriggerAction>(flags, arrayConverter);
                }
                return null;
            }
        }

        public MathInterval TriggerDelayRange
        {
            get
            {
                MathInterval count;
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggerDelayCountRange, out count) != ErrorCode.Success)
                {
                    count.Type = 10;
                }
                return count;
            }
        }

        /// <summary>
        /// Any source listed for the second trigger counts as support for the second
        /// trigger.
        /// </summary>
        public bool Trigger1Supported
        {
            get
            {
                int trigger1 = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoTriggerSources1);
                if(trigger1 != 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Sources for the second trigger, read from the properties with the 1 suffix. Null when
        /// that list is empty, which is the same case in which Trigger1Supported is false.
        /// </summary>
        public SignalDrop[] TriggerSources1
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoTriggerSources1) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggerSources1, count, flags);
                    Converter<int, SignalDrop> arrayConverter = (int x) => (SignalDrop)x;
                    return Array.ConvertAll<int, SignalDrop>(flags, arrayConverter);
                }
                return null;
            }
        }

        public TriggerAction[] TriggerActions1
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureDoTriggerActions1) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggerActions1, count, flags);
                    Converter<int, TriggerAction> arrayConverter = (int x) => (TriggerAction)x;
                    return Array.ConvertAll<int, TriggerAction>(flags, arrayConverter);
                }
                return null;
            }
        }

        /// <summary>
        /// Same failure marking as TriggerDelayRange, applied to the second trigger's delay range.
        /// </summary>
        public MathInterval TriggerDelayRange1
        {
            get
            {
                MathInterval count;
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureDoTriggerDelayCountRange1, out count) != ErrorCode.Success)
                {
                    count.Type = 10;
                }
                return count;
            }
        }
    }
 
    #endregion
}
