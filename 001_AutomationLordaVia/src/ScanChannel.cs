using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the analog channel-range to be scanned.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScanChannel : IListableProperty
    {
        /// <summary>
        /// ChannelStart, ChannelCount, Samples and IntervalCount all live in this owner.
        /// </summary>
        private IScanChannel m_owner;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private ScanChannel()
        { }

        internal ScanChannel(IScanChannel owner)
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
        /// The start channel to scan.
        /// </summary>
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        [Description("The start channel to scan.")]
        public int ChannelStart
        {
            get { return m_owner.getStart(); }
            set { m_owner.setStart(value); }
        }

        /// <summary>
        /// The channel count to scan.
        /// </summary>
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        [Description("The channel count to scan.")]
        public int ChannelCount
        {
            get { return m_owner.getCount(); }
            set { m_owner.setCount(value); }
        }

        /// <summary>
        /// The length of working buffer that driver prepared for each channel.
        /// </summary>
        [Description("The length of working buffer that driver prepared for each channel")]
        public int Samples
        {
            get { return m_owner.getSamples(); }
            set { m_owner.setSamples(value); }
        }

        /// <summary>
        /// The data count of each channel the driver used to generate DataReady event.
        /// </summary>
        [Description("The data count of each channel the driver used to generate 'DataReady' event")]
        public int IntervalCount
        {
            get { return m_owner.getInterval(); }
            set { m_owner.setInterval(value); }
        }   
        
        /// <summary>
        /// The data count that driver prepared working buffer for each channel
        /// </summary>
        [Description("The data count that driver prepared working buffer for each channel")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete. Using 'Samples' instead.")]
        public int SamplesPerChannel
        {
            // This is an old alias of Samples on the same owner calls.
            get { return m_owner.getSamples(); }
            set { m_owner.setSamples(value); }
        }     

        /// <summary>
        /// The data count of each channel the driver used to generate DataReady event
        /// </summary>
        [Description("The data count of each channel the driver used to generate DataReady event")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete. Using 'IntervalCount' instead.")]
        public int SectionPerChannel
        {
            // This is an old alias of IntervalCount, so writing either one changes both.
            get { return m_owner.getInterval(); }
            set { m_owner.setInterval(value); }
        }

        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {

            // The case labels must match the property names exactly; any other name gets null,
            // meaning no list of choices.
            switch (context.PropertyDescriptor.Name)
            {
                case "ChannelStart":
                    return ListablePropertyItem.BuildItems<int>(m_owner.getSptedStarts());
                case "ChannelCount":
                    return ListablePropertyItem.BuildItems<int>(m_owner.getSptedCounts());
                default:
                    return null;
            }
        }
    }
}
