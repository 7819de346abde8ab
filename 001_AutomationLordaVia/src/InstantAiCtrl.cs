/*
 * Instant analog-input control that reads single or consecutive channels, as scaled doubles or raw
 * 16- or 32-bit values, by passing each call straight to the module cast to LordaViaAi. It also
 * implements ICjcSetting for the CjcSetting wrapper returned by Cjc. The CJC channel and value are
 * cached in fields, loaded from the device in InitializeControl when thermocouple support is
 * reported, written back through UpdateHardware, and saved or restored with the control's
 * serialization. The update frequency is never cached and always goes straight to the module
 * property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Automation.LordaVia;

namespace Automation.LordaVia
{
    [ToolboxBitmap(typeof(InstantAiCtrl), "Icon.InstantAiCtrl.bmp")]
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [Designer("Automation.LordaVia.Design.InstantAiDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DefaultProperty("SelectedDevice")]
    public class InstantAiCtrl : AiCtrlBase, ICjcSetting
    {
        private CjcSetting m_cjc;

        // properties.
        private int m_cjcChannel;
        /// <summary>
        /// This default stays in use until a device read replaces it, for example in design mode or
        /// before initialization.
        /// </summary>
        private double m_cjcValue = 25.0;

        /******************************************************
         * constructors.
         ******************************************************/
        public InstantAiCtrl() : base()
        {
        }

        public InstantAiCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
        }

        /******************************************************
         * properties.
         ******************************************************/
        [Description("CJC(Cold Junction Compensation) settings.")]
        public CjcSetting Cjc
        {
            get 
            {
                // Returns null rather than throwing when the control is uninitialized or the
                // device lacks thermocouple support, so callers must check for null.
                if (!Initialized || !Features.ThermoSupported)
                {
                    return null;
                };

                // The wrapper is created once and then reused. DeinitializeControl clears it, so a
                // later initialization builds a fresh one.
                return m_cjc == null ? m_cjc = new CjcSetting(this) : m_cjc;   
            }
        }

        /******************************************************
         * methods.
         ******************************************************/
        public ErrorCode Read(int ch, out Double dataScaled)
        {
            // Every Read overload assumes Module is a LordaViaAi; if it is not, the cast throws
            // InvalidCastException.
            return ((LordaViaAi)Module).Read(ch, out dataScaled);
        }

        public ErrorCode Read(int ch, out System.Int16 dataRaw)
        {
            return ((LordaViaAi)Module).Read(ch, out dataRaw);
        }

        public ErrorCode Read(int ch, out Int32 dataRaw)
        {
            return ((LordaViaAi)Module).Read(ch, out dataRaw);
        }

        public ErrorCode Read(int chStart, int chCount, Double[] dataScaled)
        {
            return ((LordaViaAi)Module).Read(chStart, chCount, dataScaled);
        }

        public ErrorCode Read(int chStart, int chCount, System.Int16[] dataRaw, Double[] dataScaled)
        {
            return ((LordaViaAi)Module).Read(chStart, chCount, dataRaw, dataScaled);
        }

        public ErrorCode Read(int chStart, int chCount, Int32[] dataRaw, Double[] dataScaled)
        {
            return ((LordaViaAi)Module).Read(chStart, chCount, dataRaw, dataScaled);
        }

        #region internal ICjcSetting: for CjcSetting used only
        int[] ICjcSetting.getSptedCjcChannels()
        {
            Converter<int, int> toTarget = delegate(int x) { return x; };
            // Array.ConvertAll with an identity converter returns a new array holding the same
            // channel numbers.
            return Array.ConvertAll(Features.CjcChannels, toTarget);
        }

        int ICjcSetting.getCjcChannel()
        {
            return m_cjcChannel;
        }

        void ICjcSetting.setCjcChannel(int value)
        {
            // The checks run in this order: privilege, running state, then channel validity. A
            // busy control therefore reports ErrorFuncBusy even for an invalid channel, and the
            // field changes only after all three checks pass.
            if (!CanEditProperty)
                throw new Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());
            if (IsStateRunning())
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            if (!IsValidCjcChannel(value))
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());

            m_cjcChannel = value;
            // The field is set before UpdateHardware because UpdateHardware reads it; in design
            // mode only the field changes.
            UpdateHardware(PropertyId.CFG_CjcChannel);
        }

        double ICjcSetting.getCjcValue()
        {
            if (!DesignMode)
            {
                // Outside design mode, each get reads the device value into the cached field, so
                // the field follows the hardware.
                this.Module.Property.Get(PropertyId.CFG_CjcValue, out m_cjcValue);
            }
            return m_cjcValue;
        }

        void ICjcSetting.setCjcValue(double value)
        {
            if (!CanEditProperty)
                throw new Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());

            // Unlike the channel setter, this setter has no running-state check.
            m_cjcValue = value;
            UpdateHardware(PropertyId.CFG_CjcValue);
        }

        double ICjcSetting.getUpdateFrequency()
        {
            double retVal;
            // The frequency has no cached field, so it is neither restored at initialization nor
            // serialized.
            this.Module.Property.Get(PropertyId.CFG_CjcUpdateFrequency, out retVal);
            return retVal;
        }

        void ICjcSetting.setUpdateFrequency(double value)
        {
            if (!CanEditProperty)
                throw new Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());

            this.Module.Property.Set(PropertyId.CFG_CjcUpdateFrequency, value);
        }
        #endregion

        /******************************************************
         * override methods.
         ******************************************************/
        // support terminal-board command handler(ConfigDialog)
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
                return false;

            if (Features.ThermoSupported)
            {
                // Both CJC settings are read from the device only for thermocouple devices.
                // Otherwise the fields keep their defaults: channel 0 and value 25.0.
                Module.Property.Get(PropertyId.CFG_CjcChannel, out m_cjcChannel);
                Module.Property.Get(PropertyId.CFG_CjcValue, out m_cjcValue);
            }

            return true;
        }

        protected override void DeinitializeControl()
        {
            m_cjc = null;
            base.DeinitializeControl();
        }

        // ISerializable implementation
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            if ( !Initialized || SelectedDevice.DeviceMode == AccessMode.ModeNone)
            {
                return;
            }

            // These keys are written only for thermocouple devices; DeserializeControl tolerates
            // their absence.
            if (Features.ThermoSupported)
            {
                info.AddValue("cjcChannel", m_cjcChannel);
                info.AddValue("cjcValue", m_cjcValue);
            }
        }

        // ISerializable implementation
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeNone)
            {
                return;
            }

            // load cjc settings
            try
            {
                // The channel is read and applied before the value. If cjcChannel is missing, the
                // exception skips both; if only cjcValue is missing, the channel has already been
                // sent to the device.
                m_cjcChannel = info.GetInt32("cjcChannel");
                UpdateHardware(PropertyId.CFG_CjcChannel);

                m_cjcValue = info.GetDouble("cjcValue");
                UpdateHardware(PropertyId.CFG_CjcValue);
            }
            catch (SerializationException)
            { /*allow to ignore*/ }

        }

        protected ErrorCode UpdateHardware(PropertyId id)
        {
            // In design mode no device write happens, so the setters change only the cached fields
            // and report success.
            if (DesignMode)
            {
                return ErrorCode.Success;
            }

            switch (id)
            {
                case PropertyId.CFG_CjcChannel:
                    return Module.Property.Set(id, m_cjcChannel);
                case PropertyId.CFG_CjcValue:
                    return Module.Property.Set(id, m_cjcValue);
                // Only the two CJC properties are handled; any other id trips a debug assertion
                // and returns ErrorPropNotSpted.
                default:
                    System.Diagnostics.Debug.Assert(false);
                    return ErrorCode.ErrorPropNotSpted;
            }
        }
    }
}
