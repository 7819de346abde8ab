/*
 * Exposes cold-junction compensation settings as an expandable property-grid object that stores
 * nothing itself: each property getter and setter forwards straight to the owner interface. A list
 * editor on Channel gets its choices through GetSupportedValues, which maps the property name to
 * the owner's supported channels. UpdateFrequency is hidden from the grid and from editor
 * browsing, but it still forwards to the owner.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the cold-junction compensation Settings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class CjcSetting : IListableProperty
    { 
        /// <summary>
        /// Set once by the internal constructor; every read and write below goes through it.
        /// </summary>
        private ICjcSetting m_owner;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private CjcSetting()
        { }

        internal CjcSetting(ICjcSetting owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// The CJC channel.
        /// </summary>
        [Description("The CJC channel.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public int Channel
        {
            get { return m_owner.getCjcChannel(); }
            set { m_owner.setCjcChannel(value); }
        }
        
        /// <summary>
        /// The CJC value.
        /// </summary>
        [Description("The CJC value.")]
        public double Value
        {
            get { return m_owner.getCjcValue(); }
            set { m_owner.setCjcValue(value); }
        }

        /// <summary>
        /// The frequency of updating CJC value.
        /// </summary>
        [Description("The frequency of updating the CJC value.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public double UpdateFrequency
        {
            get { return m_owner.getUpdateFrequency(); }
            set { m_owner.setUpdateFrequency(value); }
        }
        
        /// <summary>
        /// For dsiplay only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The grid shows this fixed label on the collapsed row.
            return "Cjc settings";
        }

        /// <summary>
        /// Called with the context of the property being edited. Only Channel has a list of
        /// choices; null means there is no list for any other name.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            switch (context.PropertyDescriptor.Name)
            {
                case "Channel":
                    return ListablePropertyItem.BuildItems<int>(m_owner.getSptedCjcChannels());
                default:
                    return null;
            }
        }
    }
}
