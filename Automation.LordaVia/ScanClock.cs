using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the scan clock configuration, only for AI/DO/AO/DO operations.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScanClock : IListableProperty
    {
        /// <summary>
        /// Each property goes to the native scan clock; the data set keeps the values set at
        /// design time.
        /// </summary>
        private DaqCtrlBase m_owner;
        private ScanClockDataSet m_dataset;
        private IntPtr m_nativeObj;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private ScanClock()
        { }

        internal ScanClock(DaqCtrlBase owner, ScanClockDataSet dataset, IntPtr nativeScanClock)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeScanClock;
        }

        /// <summary>
        /// For dsiplay only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string leaves the collapsed row in a property grid blank.
            return "";
        }

        /// <summary>
        /// The source of the scan clock.
        /// </summary>
        [Description("The source of the scan clock.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public SignalDrop Source
        {
            // At runtime the value is read again from the driver and the cache is updated; at
            // design time only the cached value is returned.
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.Source = TScanClock.getSource(m_nativeObj);
                }
                return m_dataset.Source;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                DaqException.xthrow(Utils.CheckValue((SignalDrop[])m_owner.ReadFeature("ScanClockSources"), value));

                m_dataset.Source = value;
                TScanClock.setSource(m_nativeObj, value);
            }
        }
        
        /// <summary>
        /// The scan clock rate of each channel(AI/AO) or port(DI/DO).
        /// </summary>
        [Description("The scan clock rate of each channel(AI/AO) or port(DI/DO)")]
        public double Rate
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.Rate = TScanClock.getRate(m_nativeObj);
                }
                return m_dataset.Rate;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                m_dataset.Rate = value;
                TScanClock.setRate(m_nativeObj, value);
            }
        }

        /// <summary>
        /// The scan count of each channel(AI/AO) or port(DI/DO) when a scan clock arrived.
        /// </summary>
        [Description("The scan count of each channel(AI/AO) or port(DI/DO) when every scan clock arrived.")]
        public int ScanCount
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ScanCount = TScanClock.getScanCount(m_nativeObj);
                }
                return m_dataset.ScanCount;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                m_dataset.ScanCount = value;
                TScanClock.setScanCount(m_nativeObj, value);
            }
        }

        /// <summary>
        /// The sampling count of each channel(AI/AO) or port(DI/DO) when a scan clock arrived.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete. Using 'SamplingCount' instead.")]
        [Description("The sampling count of each channel(AI/AO) or port(DI/DO) when every scan clock arrived.")]
        [Browsable(false)]       
        public int SamplingCount
        {
            // This is an old alias of ScanCount, so both always return the same value. The
            // obsolete message points to SamplingCount, which is this property itself.
            get { return ScanCount; }
            set { ScanCount = value; }
        }

        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            // Only Source gets a list of choices, and the name must match it exactly.
            if (context.PropertyDescriptor.Name == "Source")
            {
                return ListablePropertyItem.BuildItems(m_owner.ReadFeature("ScanClockSources"));
            }
            else
            {
                return null;
            }
        }
    }
}
