/*
 * Wraps a native CJC settings handle as three properties (channel, value and update frequency) for
 * an analog-input control, with CjcDataSet holding a managed copy of the same three numbers. Each
 * getter refreshes that copy from the native handle unless the owner is in design mode, in which
 * case it returns the cached copy. Each setter checks the owner's edit permission, updates the
 * copy and then writes the native object. For the property editor, Channel is offered the list of
 * CJC channels from the owner's features.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>
    /// Plain snapshot of the three native CJC fields; LoadFrom and SaveTo copy all of them with one
    /// accessor call per field, in the same order.
    /// </summary>
    internal class CjcDataSet
    {
        public int Channel;
        public double Value;
        public double UpdateFreq;
        /// <summary>
        /// Reads the native values at construction, so the fields start out matching the handle
        /// passed in.
        /// </summary>
        public CjcDataSet(IntPtr nativeCjc)
        {
            LoadFrom(nativeCjc);
        }
        public void LoadFrom(IntPtr nativeCjc)
        {
            Channel = TCjcSetting.getChannel(nativeCjc);
            Value = TCjcSetting.getValue(nativeCjc);
            UpdateFreq = TCjcSetting.getUpdateFreq(nativeCjc);
        }
        public void SaveTo(IntPtr nativeCjc)
        {
            TCjcSetting.setChannel(nativeCjc, Channel);
            TCjcSetting.setValue(nativeCjc, Value);
            TCjcSetting.setUpdateFreq(nativeCjc, UpdateFreq);
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class CjcSetting : IListableProperty
    {
        private AiCtrlBase m_owner;
        private CjcDataSet m_dataset;
        private IntPtr m_nativeObj;

        /// <summary>
        /// Keeps the owner, the data set and the native handle; the data set is the caller's
        /// object, so writes through these properties also change it for anyone else holding it.
        /// </summary>
        internal CjcSetting(AiCtrlBase ctrl, CjcDataSet dataset, IntPtr nativeCjc)
        {
            m_owner = ctrl;
            m_dataset = dataset;
            m_nativeObj = nativeCjc;
        }
        #region Collection Properties

        [Description("The CJC channel.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public int Channel
        {
            get
            {
                // In design mode no native read is made and the last stored value is returned.
                if (!m_owner.Designing)
                    m_dataset.Channel = TCjcSetting.getChannel(m_nativeObj);
                return m_dataset.Channel;
            }
            set
            {
                if (!m_owner.CanEditProperty)
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                // Channel is refused while the owner is running, a check that Value and
                // UpdateFrequency do not make.
                if(m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.Channel = value;
                TCjcSetting.setChannel(m_nativeObj, value);
            }
        }

        [Description("The CJC value.")]
        public double Value
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Value = TCjcSetting.getValue(m_nativeObj);
                return m_dataset.Value;
            }
            set
            {
                if (!m_owner.CanEditProperty)
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                m_dataset.Value = value;
                TCjcSetting.setValue(m_nativeObj, value);
            }
        }

        [Description("The frequency of updating the CJC value.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double UpdateFrequency
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.UpdateFreq = TCjcSetting.getUpdateFreq(m_nativeObj);
                return m_dataset.UpdateFreq;
            }
            set
            {
                if (!m_owner.CanEditProperty)
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                m_dataset.UpdateFreq = value;
                TCjcSetting.setUpdateFreq(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Text shown for the collapsed object in a property grid.
        /// </summary>
        public override string ToString()
        {
            return "Cjc settings";
        }

        #endregion

        /// <summary>
        /// Only Channel gets a list of choices; any other property name gives null.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            if (context.PropertyDescriptor.Name == "Channel")
                return ListablePropertyItem.BuildItems(m_owner.Features.CjcChannels);
            return null;
        }
    }
}
