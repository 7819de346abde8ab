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
        /// Each property forwards to this owner, and the wrapper keeps no copy.
        /// </summary>
        private IScanClock m_owner;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private ScanClock()
        { }

        internal ScanClock(IScanClock owner)
        {
            m_owner = owner;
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
            get { return m_owner.getSource(); }
            set { m_owner.setSource(value); }
        }
        
        /// <summary>
        /// The scan clock rate of each channel(AI/AO) or port(DI/DO).
        /// </summary>
        [Description("The scan clock rate of each channel(AI/AO) or port(DI/DO)")]
        public double Rate
        {
            get { return m_owner.getRate(); }
            set { m_owner.setRate(value); }
        }

        /// <summary>
        /// The scan count of each channel(AI/AO) or port(DI/DO) when a scan clock arrived.
        /// </summary>
        [Description("The scan count of each channel(AI/AO) or port(DI/DO) when every scan clock arrived.")]
        public int ScanCount
        {
            get { return m_owner.getScanCount(); }
            set { m_owner.setScanCount(value); }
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
            // This is an old alias of ScanCount on the same owner calls, so both always return the
            // same value. The obsolete message points to SamplingCount, which is this property
            // itself.
            get { return m_owner.getScanCount(); }
            set { m_owner.setScanCount(value); }
        }

        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            // Only Source gets a list of choices, and the name must match it exactly.
            if (context.PropertyDescriptor.Name == "Source")
            {
                return ListablePropertyItem.BuildItems(m_owner.getSptedSources());
            }
            else
            {
                return null;
            }
        }
    }
}
