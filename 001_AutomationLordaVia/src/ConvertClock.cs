using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the convert clock configuration, only for AI/DO/AO/DO operations.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ConvertClock : IListableProperty
    { 
        /// <summary>
        /// Source and Rate go straight through to this owner, so two wrappers on the same owner
        /// always see the same values.
        /// </summary>
        private IConvertClock m_owner;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private ConvertClock()
        { }

        internal ConvertClock(IConvertClock owner)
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
        /// The source of convert clock.
        /// </summary>
        [Description("The source of convert clock.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public SignalDrop Source
        {
            get { return m_owner.getSource(); }
            set { m_owner.setSource(value); }
        }

        /// <summary>
        /// The convert clock rate of each channel(AI/AO) or port(DI/DO).
        /// </summary>
        [Description("The convert clock rate of each channel(AI/AO) or port(DI/DO).")]
        public double Rate
        {
            get { return m_owner.getRate(); }
            set { m_owner.setRate(value); }
        }

        /// <summary>
        /// The convert clock rate of each channel.
        /// </summary>
        [Description("The convert clock rate of each channel.")]
        [Obsolete("The property is obsolete. Using 'Rate' instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public double RatePerChannel
        {
            // This is an old alias of Rate with the same getter and setter, so writing either one
            // changes both.
            get { return m_owner.getRate(); }
            set { m_owner.setRate(value); }
        }

        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            // The name test must match the property name Source exactly; every other property gets
            // null, meaning no list of choices.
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
