using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the digital port range to be scanned.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScanPort: IListableProperty
    {
        /// <summary>
        /// Every property reads and writes through this owner, so the object holds no state of its
        /// own and the value can change when the owner changes it.
        /// </summary>
        private IScanPort m_owner;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private ScanPort()
        { }

        /// <summary>
        /// Only the library creates instances, which ties each wrapper to a single owner.
        /// </summary>
        internal ScanPort(IScanPort owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// For dsiplay only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string keeps the collapsed row in a property grid blank while the grid
            // still shows the expandable sub-properties.
            return "";
        }
        
        /// <summary>
        /// The start port to scan.
        /// </summary>
        [Description("The start port to scan.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public int PortStart
        {
            get { return m_owner.getStart(); }
            set { m_owner.setStart(value); }
        }

        /// <summary>
        /// The port count to scan.
        /// </summary>
        [Description("The port count to scan.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public int PortCount
        {
            get { return m_owner.getCount(); }
            set { m_owner.setCount(value); }
        }

        /// <summary>
        /// The length of working buffer that driver prepared for each port.
        /// </summary>
        [Description("The length of working buffer that driver prepared for each port.")]
        public int Samples
        {
            get { return m_owner.getSamples(); }
            set { m_owner.setSamples(value); }
        }

        /// <summary>
        /// The data count of each port the driver used to generate DataReady event
        /// </summary>
        [Description("The data count of each port the driver used to generate 'DataReady' event")]
        public int IntervalCount
        {
            get { return m_owner.getInterval(); }
            set { m_owner.setInterval(value); }
        }

        /// <summary>
        /// The names in the switch must match the property names exactly; renaming PortStart or
        /// PortCount without changing them here makes the editor get null and offer no list.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            switch (context.PropertyDescriptor.Name)
            {
                case "PortStart":
                    // The list comes from the owner each time it is asked for, so it follows
                    // whatever the device currently supports.
                    return ListablePropertyItem.BuildItems<int>(m_owner.getSptedStarts());
                case "PortCount":
                    return ListablePropertyItem.BuildItems<int>(m_owner.getSptedCounts());
                default:
                    // Null means the property has no fixed list of choices.
                    return null;
            }
        }
    }
}
