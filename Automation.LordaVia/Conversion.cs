/*
 * Exposes a native conversion object's convert-clock and channel-scan settings as properties of a
 * DAQ control and its designer. Each property pairs a cached ConversionDataSet with the native
 * handle. Getters refresh the cache from the handle outside design mode and return the cached
 * value. Setters refuse changes while the owner runs, then check or adjust the value using
 * features read from the owner, and write it to both the cache and the handle. GetSupportedValues
 * builds the option lists shown by the designer's list editor for ClockSource, ChannelStart and
 * ChannelCount.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand this object into its individual
    /// properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Conversion : IListableProperty
    {
        /// <summary>
        /// The arguments are stored unchecked. The owner, dataset and handle must describe the same
        /// native conversion, because getters read the handle while the dataset keeps the last
        /// known values.
        /// </summary>
        internal Conversion(DaqCtrlBase owner, ConversionDataSet dataset, IntPtr nativeConversion)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeConversion;
        }

        public override string ToString()
        {
            return "";
        }

        #region Properties
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The source of convert clock.")]
        public SignalDrop ClockSource
        {
            get
            {
                // In design mode nothing is read from the driver, so the value last stored in the
                // cache is returned.
                if (!m_owner.Designing)
                {
                    m_dataset.ClockSource = TConversion.getClockSource(m_nativeObj);
                }
                return m_dataset.ClockSource;
            }
            set
            {
                // Like every setter here, a running owner stops the change before anything is
                // stored.
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                // The value must appear in the device's ConvertClockSources list. CheckValue's
                // result goes to xthrow, and the value is stored only after that call returns.
                SignalDrop[] opts = (SignalDrop[])m_owner.ReadFeature("ConvertClockSources");
                DaqException.xthrow(Utils.CheckValue<SignalDrop>(opts, value));

                m_dataset.ClockSource = value;
                TConversion.setClockSource(m_nativeObj, value);
            }
        }

        [Description("The convert clock rate of each channel(AI/AO) or port(DI/DO).")]
        public double ClockRate
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ClockRate = TConversion.getClockRate(m_nativeObj);
                }
                return m_dataset.ClockRate;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                // Out-of-range rates are clamped rather than rejected. With a range of 1 to 1000,
                // a value of 5000 is stored as 1000 and 0.5 as 1.
                MathInterval range = (MathInterval)m_owner.ReadFeature("ConvertClockRange");
                if (value < range.Min)
                    value = range.Min;
                else if (value > range.Max)
                    value = range.Max;

                m_dataset.ClockRate = value;
                TConversion.setClockRate(m_nativeObj, value);
            }
        }

        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The start channel to scan.")]
        public int ChannelStart
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ChannelStart = TConversion.getChannelStart(m_nativeObj);
                }
                return m_dataset.ChannelStart;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // Negative values become 0; larger ones are capped at ChannelCountMax - 1 and
                // rounded down to a multiple of ChannelStartBase, so with base 4 and max 16, 14
                // becomes 12. A base of 0 is treated as 1.
                if (value < 0)
                {
                    value = 0;
                }
                else
                {
                    int maxCount = (int)m_owner.ReadFeature("ChannelCountMax");
                    if (value >= maxCount)
                        value = maxCount - 1;

                    int startBase = (int)m_owner.ReadFeature("ChannelStartBase");
                    if (startBase == 0)
                        startBase = 1;
                    if (value % startBase != 0)
                    {
                        value = (value / startBase) * startBase;

                    }
                }

                m_dataset.ChannelStart = value;
                TConversion.setChannelStart(m_nativeObj, value);
            }
        }

        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The channel count to scan.")]
        public int ChannelCount
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ChannelCount = TConversion.getChannelCount(m_nativeObj);
                }
                return m_dataset.ChannelCount;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // A count of 1 skips all adjustment. Other values are raised to at least
                // ChannelCountBase, with 0 treated as 1. They are capped at the owner's
                // ChannelCount for AI controls, or at ChannelCountMax otherwise, and then rounded
                // up to a multiple of the base. With base 4 and 16 channels, 2 becomes 4, 6
                // becomes 8 and 20 becomes 16.
                if (value != 1)
                {
                    int enableGroup = (int)m_owner.ReadFeature("ChannelCountBase");
                    if (enableGroup == 0)
                        enableGroup = 1;
                    if (value < enableGroup)
                    {
                        value = enableGroup;
                    }
                    else
                    {
                        int maxChanCount;
                        if (m_owner is AiCtrlBase)
                            maxChanCount = (m_owner as AiCtrlBase).ChannelCount;
                        else
                            maxChanCount = (int)m_owner.ReadFeature("ChannelCountMax");
                        if (value > maxChanCount)
                            value = maxChanCount;
                        if (value % enableGroup != 0)
                        {
                            value = (value / enableGroup + 1) * enableGroup;
                        }
                    }
                }
                m_dataset.ChannelCount = value;
                TConversion.setChannelCount(m_nativeObj, value);
            }
        }

        [Description("The channels to scan. This property is supported by some device.")]
        public byte[] ChannelMap
        {
            get
            {
                // When the dataset was built without a map (length 0), null is returned.
                byte[] target = null;
                if (m_dataset.ChannelMap != null)
                {
                    if (!m_owner.Designing)
                    {
                        // The driver's map first refills the cached array. A copy is then
                        // returned, so callers who edit the result do not change the cache.
                        TConversion.getChannelMap(m_nativeObj, m_dataset.ChannelMap.Length, m_dataset.ChannelMap);
                    }
                    target = new byte[m_dataset.ChannelMap.Length];
                    m_dataset.ChannelMap.CopyTo(target, 0);
                }
                return target;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                // A device without a map rejects the write with ErrorPropReadOnly.
                if (m_dataset.ChannelMap == null)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropReadOnly);
                }
                // Only the overlap is copied. A shorter value leaves the rest of the cached map
                // unchanged, and a longer one is truncated. The full cached map is then sent to
                // the driver.
                Array.Copy(value, m_dataset.ChannelMap, Math.Min(value.Length, m_dataset.ChannelMap.Length));
                TConversion.setChannelMap(m_nativeObj, m_dataset.ChannelMap.Length, m_dataset.ChannelMap);
                if (!m_owner.Designing)
                {
                    // Reading back outside design mode leaves the cache holding what the driver
                    // kept.
                    TConversion.getChannelMap(m_nativeObj, m_dataset.ChannelMap.Length, m_dataset.ChannelMap);
                }
            }
        }
        #endregion

        #region IListableProperty members
        /// <summary>
        /// Builds the choices offered for the property named by the descriptor. Any property name
        /// other than the three handled returns null.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            object values = null;
            switch (context.PropertyDescriptor.Name)
            {
                case "ClockSource":
                    values = m_owner.ReadFeature("ConvertClockSources");
                    break;
                // Lists multiples of ChannelStartBase starting at 0. Base 4 with ChannelCountMax
                // 16 gives 0, 4, 8 and 12.
                case "ChannelStart":
                    {
                        int enableGroup = (int)m_owner.ReadFeature("ChannelStartBase");
                        if (enableGroup == 0)
                            enableGroup = 1;
                        int maxChanCount = (int)m_owner.ReadFeature("ChannelCountMax");
                        int[] tmp = new int[maxChanCount / enableGroup];
                        for (int i = 0; i < tmp.Length; i++)
                        {
                            tmp[i] = i * enableGroup;
                        }
                        values = tmp;
                    }
                    break;
                // Lists multiples of ChannelCountBase from the base upward, limited in the same
                // way as the setter. Base 4 with 16 channels gives 4, 8, 12 and 16.
                case "ChannelCount":
                    {
                        int enableGroup = (int)m_owner.ReadFeature("ChannelCountBase");
                        if (enableGroup == 0)
                            enableGroup = 1;
                        int[] tmp;
                        if (m_owner is AiCtrlBase)
                            tmp = new int[(m_owner as AiCtrlBase).ChannelCount / enableGroup];
                        else
                            tmp = new int[(int)m_owner.ReadFeature("ChannelCountMax") / enableGroup];
                        for (int i = 0; i < tmp.Length; i++)
                        {
                            tmp[i] = (i + 1) * enableGroup;
                        }
                        values = tmp;
                    }
                    break;
                default:
                    break;
            }

            if (values == null) return null;
            return ListablePropertyItem.BuildItems(values);
        }
        #endregion

        #region Fields
        /// <summary>
        /// The owner supplies the Designing flag, the running state and the feature values that
        /// every property consults.
        /// </summary>
        DaqCtrlBase m_owner;
        ConversionDataSet m_dataset;
        IntPtr m_nativeObj;
        #endregion
    }
}
