using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the trigger configuration. 
    /// Only for such DaqAi operations that supports TargetReached triggering and such DaqDio operations that support PatternMatch triggering. 
    /// For other functions, no trigger support is needed.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Trigger : IListableProperty
    {
        /// <summary>
        /// One owner can serve several triggers, and m_tag picks which one each call acts on.
        /// </summary>
        private ITrigger m_owner;
        /// <summary>
        /// The tag is fixed when the object is built, so a Trigger object always refers to the same
        /// trigger.
        /// </summary>
        private int m_tag;

        /// <summary>
        /// Constructor method.
        /// </summary>
        private Trigger()
        { }
        
        /// <summary>
        /// A caller that wants several triggers on one owner gives each a different tag.
        /// </summary>
        internal Trigger(ITrigger owner, int tag)
        {
            m_owner = owner;
            m_tag = tag;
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
        /// The source of the trigger.
        /// </summary>
        [Description("The source of the trigger.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public SignalDrop Source
        {
            get { return m_owner.getSource(m_tag); }
            set { m_owner.setSource(m_tag, value); }
        }       

        /// <summary>
        /// The active trigger edge.
        /// </summary>
        [Description("The active trigger edge.")]
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public ActiveSignal Edge
        {
            get { return m_owner.getEdge(m_tag); }
            set { m_owner.setEdge(m_tag, value); }
        }
       

        /// <summary>
        /// The active trigger level.
        /// </summary>
        [Description("The active trigger level.")]
        public double Level
        {
            get { return m_owner.getLevel(m_tag); }
            set { m_owner.setLevel(m_tag, value); }
        }

        /// <summary>
        /// The action when trigger occurred.
        /// </summary>
        [Description("The action when trigger occurred.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]      
        public TriggerAction Action
        {
            get { return m_owner.getAction(m_tag); }
            set { m_owner.setAction(m_tag, value); }
        }

        /// <summary>
        /// The delay count of each channel.
        /// </summary>
        [Description("The delay count of each channel.")]        
        public int DelayCount
        {
            get { return m_owner.getDelayCount(m_tag); }
            set { m_owner.setDelayCount(m_tag, value); }
        }
      
        /// <summary>
        /// The delay count of each channel for the action.
        /// </summary>
        [Description("The delay count of each channel for the action.")]        
        [Obsolete("The property is obsolete. Using 'DelayCount' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DelayCountPerChannel
        {
            // This is an old alias of DelayCount with the same tag and calls, so writing either
            // one changes both.
            get { return m_owner.getDelayCount(m_tag); }
            set { m_owner.setDelayCount(m_tag, value); }
        }
     
        /// <summary>
        /// Source and Action lists are asked from the owner for this tag, while the Edge list is
        /// fixed in code.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            switch (context.PropertyDescriptor.Name)
            {
                case "Source":
                    return ListablePropertyItem.BuildItems(m_owner.getSptedSources(m_tag));
                case "Edge":
                    // Only rising and falling edges are offered here, whatever the owner could
                    // report.
                    return ListablePropertyItem.BuildItems<ActiveSignal>(new ActiveSignal[] { ActiveSignal.RisingEdge, ActiveSignal.FallingEdge });               
                case "Action":
                    return ListablePropertyItem.BuildItems<TriggerAction>(m_owner.getSptedActions(m_tag));
                
                default:
                    return null;
            }
        }
    }
}
