/*
 * Wraps a native scan-channel handle as properties for a DaqCtrlBase owner: start channel, channel
 * count, per-channel buffer length and interval count. Each getter refreshes a shared
 * ScanChannelDataSet from the native object unless the owner is designing, and returns the stored
 * value. Each setter refuses changes while the owner is running, then writes the data set and the
 * native object. ChannelStart and ChannelCount first clamp and align the value using the owner's
 * ChannelCountMax, ChannelStartBase and ChannelCountBase features. GetSupportedValues builds the
 * designer's choice lists from the same features, and two obsolete properties forward to Samples
 * and IntervalCount.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScanChannel : IListableProperty
    {
        private DaqCtrlBase m_owner;
        private ScanChannelDataSet m_dataset;
        private IntPtr m_nativeObj;

        /// <summary>
        /// Stores the references only; no native call happens until a property is read or set.
        /// </summary>
        internal ScanChannel(DaqCtrlBase owner, ScanChannelDataSet dataset, IntPtr nativeScanChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeScanChannel;
        }

        /// <summary>
        /// An empty string leaves the collapsed entry in a property grid without text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The start channel to scan.")]
        public int ChannelStart
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.ChannelStart = TScanChannel.getChannelStart(m_nativeObj);
                return m_dataset.ChannelStart;
            }
            set
            {
                if(m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Negative input becomes 0 and skips both the upper clamp and the alignment.
                if (value < 0)
                {
                    value = 0;
                }
                else
                {
                    // The highest start kept is ChannelCountMax - 1; with a maximum of 16, an
                    // input of 20 becomes 15, which the alignment below then lowers.
                    int ChannelCountMax = (int)m_owner.ReadFeature("ChannelCountMax");
                    if (value >= ChannelCountMax)
                        value = ChannelCountMax - 1;

                    // Rounds down to a multiple of ChannelStartBase; with a base of 4, 15 becomes
                    // 12. A base of 0 is treated as 1.
                    int ChannelStartBase = (int)m_owner.ReadFeature("ChannelStartBase");
                    if (ChannelStartBase == 0)
                        ChannelStartBase = 1;
                    if (value % ChannelStartBase != 0)
                        value = value / ChannelStartBase * ChannelStartBase;
                }

                // The adjusted value, not the caller's, is stored in both the data set and the
                // native object.
                m_dataset.ChannelStart = value;
                TScanChannel.setChannelStart(m_nativeObj, value);
            }
        }

        [Description("The channel count to scan.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public int ChannelCount
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.ChannelCount = TScanChannel.getChannelCount(m_nativeObj);
                return m_dataset.ChannelCount;
            }
            set
            {
                if(m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // A count of exactly 1 bypasses the base and maximum checks and is stored as
                // given.
                if (value != 1)
                {
                    int ChannelCountBase = (int)m_owner.ReadFeature("ChannelCountBase");
                    if (ChannelCountBase == 0)
                        ChannelCountBase = 1;
                    // Counts below the base, including 0 and negatives, are raised to the base.
                    if (value < ChannelCountBase)
                    {
                        value = ChannelCountBase;
                    }
                    else
                    {
                        int ChannelCountMax;
                        // For analog-input owners the ceiling is the control's own ChannelCount
                        // rather than the ChannelCountMax feature.
                        if (m_owner is AiCtrlBase)
                            ChannelCountMax = (m_owner as AiCtrlBase).ChannelCount;
                        else
                            ChannelCountMax = (int)m_owner.ReadFeature("ChannelCountMax");
                        if (value > ChannelCountMax)
                            value = ChannelCountMax;

                        // Rounds up, unlike ChannelStart: with base 4 and maximum 16, 10 becomes
                        // 12, and 18 is first clamped to 16 and then left alone.
                        if (value % ChannelCountBase != 0)
                            value = (value / ChannelCountBase + 1) * ChannelCountBase;
                    }
                }

                m_dataset.ChannelCount = value;
                TScanChannel.setChannelCount(m_nativeObj, value);
            }
        }

        [Description("The length of working buffer that driver prepared for each channel")]
        public int Samples
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Samples = TScanChannel.getSamples(m_nativeObj);
                return m_dataset.Samples;
            }
            set
            {
                // Samples is stored without range checks; only the running check applies.
                if(m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.Samples = value;
                TScanChannel.setSamples(m_nativeObj, value);
            }
        }

        [Description("The data count of each channel the driver used to generate 'DataReady' event")]
        public int IntervalCount
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Interval = TScanChannel.getIntervalCount(m_nativeObj);
                return m_dataset.Interval;
            }
            set
            {
                // As with Samples, once the owner is not running the value is passed to the native
                // object unchanged.
                if(m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.Interval = value;
                TScanChannel.setIntervalCount(m_nativeObj, value);
            }
        }

        #region Deprecated
        [Description("The data count that driver prepared working buffer for each channel")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("The property is obsolete. Using 'Samples' instead.")]
        [Browsable(false)]
        public int SamplesPerChannel
        {
            // Forwards to Samples, so the same running check and storage apply.
            get { return this.Samples; }
            set { this.Samples = value; }
        }

        [Description("The data count of each channel the driver used to generate DataReady event")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("The property is obsolete. Using 'IntervalCount' instead.")]
        [Browsable(false)]
        public int SectionPerChannel
        {
            // Forwards to IntervalCount with its running check.
            get { return this.IntervalCount; }
            set { this.IntervalCount = value; }
        }
        #endregion

        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            // Stays null for any property other than ChannelStart and ChannelCount, which makes
            // the method return null.
            object propValue = null;
            switch (context.PropertyDescriptor.Name)
            {
                case "ChannelStart":
                    {
                        int ChannelStartBase = (int)m_owner.ReadFeature("ChannelStartBase");
                        if (ChannelStartBase == 0)
                            ChannelStartBase = 1;
                        // The list length is ChannelCountMax / ChannelStartBase, rounded down;
                        // with a max of 16 and a base of 4 it gives 0, 4, 8, 12. Here a base of 0
                        // is treated as 1.
                        int[] tmpValues = new int[(int)m_owner.ReadFeature("ChannelCountMax") / ChannelStartBase];
                        for (int i = 0; i < tmpValues.Length; ++i)
                            tmpValues[i] = i * ChannelStartBase;
                        propValue = tmpValues;
                    }
                    break;
                case "ChannelCount":
                    {
                        int ChannelCountBase = (int)m_owner.ReadFeature("ChannelCountBase");
                        if (ChannelCountBase == 0)
                            ChannelCountBase = 1;
                        int[] tmpValues;
                        // The list length uses the same ceiling as the ChannelCount setter,
                        // divided by the base and rounded down.
                        if(m_owner is AiCtrlBase)
                            tmpValues = new int[(m_owner as AiCtrlBase).ChannelCount/ ChannelCountBase];
                        else
                            tmpValues = new int[(int)m_owner.ReadFeature("ChannelCountMax")/ ChannelCountBase];
                        
                        // Entries run from the base upward in steps of the base, so with a ceiling
                        // of 16 and base 4 the list is 4, 8, 12, 16; the value 1 accepted by the
                        // setter appears only when the base is 1.
                        for (int i = 0; i < tmpValues.Length; ++i)
                            tmpValues[i] = (i + 1) * ChannelCountBase;
                        propValue = tmpValues;
                    }
                    break;
            }

            return (propValue != null) ? ListablePropertyItem.BuildItems(propValue) : null;
        }
    }

}
