using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>
    /// Designer component that drives a counter channel as a pulse-width-modulated output.
    /// </summary>
    [DesignTimeVisible(true)]
    [Designer("Automation.LordaVia.Design.PwModulatorDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(PwModulatorCtrl), "Icon.PwModulatorCtrl.bmp")]
    public class PwModulatorCtrl : CntrCtrlBase
    {
        protected PwModulatorFeatures m_features = null;

        protected PulseWidth m_pulseWidth;
        protected bool m_running = false;

        public PwModulatorCtrl()
        {
            m_features = new PwModulatorFeatures(this);
        }

        public PwModulatorCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            m_features = new PwModulatorFeatures(this);
        }

        [Browsable(false)]
        public PwModulatorFeatures Features
        {
            get { return m_features; }
        }

        /// <summary>
        /// Hidden from designer serialization; the periods are saved through SerializeControl
        /// instead.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The pulse width to output.")]
        public PulseWidth PulseWidth
        {
            get
            {
                return m_pulseWidth;
            }
            set
            {
                // Setting the width needs an initialized device and a selected channel; otherwise
                // it throws.
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                // The output restarts only when a period actually changes, so setting the same
                // value does not interrupt it.
                if (m_pulseWidth.HiPeriod != value.HiPeriod
                    || m_pulseWidth.LoPeriod != value.LoPeriod)
                {
                    m_pulseWidth = value;
                    // The restart writes the new periods and reads them back, so the getter may
                    // then return values the device adjusted.
                    StartCounter(true);
                }
            }
        }
        public override bool Running
        {
            get { return m_running; }
        }

        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantPwmOut;
        }
        protected override CntrFeatures GetFeatures()
        {
            return m_features;
        }
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing is saved in demo mode or before initialization, so a restore leaves the
            // periods as read from the device.
            if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Demo)
            {
                return;
            }
            info.AddValue("HiPeriod", m_pulseWidth.HiPeriod);
            info.AddValue("LoPeriod", m_pulseWidth.LoPeriod);
        }
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Demo)
            {
                return;
            }
            // Missing keys, as in data saved without periods, are ignored and the current periods
            // are kept.
            try
            {
                m_pulseWidth.HiPeriod = info.GetDouble("HiPeriod");
                m_pulseWidth.LoPeriod = info.GetDouble("LoPeriod");
            }
            catch(SerializationException){}
            if (Enabled)
            {
                StartCounter(true);
            }
        }
        protected override ErrorCode InitializeCounter(bool init)
        {
            if (this.Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            if (init)
            {
                // Start from the periods currently configured on the device for this channel.
                GetPropValueNth(PropertyId.CFG_PoHiPeriodOfCounters, Channel, ref m_pulseWidth.xHiPeriod);                
                GetPropValueNth(PropertyId.CFG_PoLoPeriodOfCounters, Channel, ref m_pulseWidth.xLoPeriod);
            }
            return ErrorCode.Success;
        }
        protected override ErrorCode StartCounter(bool start)
        {
            if (this.Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            // A running channel is reset first so the new periods apply on a fresh start.
            if (m_running)
            {
                ((LordaViaCntr)Module).Reset(Channel, 1);
                m_running = false;
            }

            ErrorCode err = SetPropValueNth(PropertyId.CFG_PoHiPeriodOfCounters, Channel, m_pulseWidth.xHiPeriod);
            // The first Set's result is overwritten; only the low-period write decides the
            // read-back.
            err = SetPropValueNth(PropertyId.CFG_PoLoPeriodOfCounters, Channel, m_pulseWidth.xLoPeriod);
            // Unless writing was refused for lack of privilege, the periods are read back so the
            // fields hold the values the device accepted.
            if (err != ErrorCode.ErrorPrivilegeNotHeld)
            {
                GetPropValueNth(PropertyId.CFG_PoHiPeriodOfCounters, Channel, ref m_pulseWidth.xHiPeriod);
                GetPropValueNth(PropertyId.CFG_PoLoPeriodOfCounters, Channel, ref m_pulseWidth.xLoPeriod);
            }
            
            // Errors from the property writes are not returned; only a failed start is reported.
            err = ErrorCode.Success;
            if (start && Enabled)
            {
                // The output starts only if the component is Enabled; m_running follows whether
                // the start succeeded.
                err = ((LordaViaCntr)Module).PwmOutStart(Channel, 1);
                m_running = (err == ErrorCode.Success);
            }
            return err;
        }
    }
    public sealed class PwModulatorFeatures : CntrFeatures
    {
        internal PwModulatorFeatures(PwModulatorCtrl owner)
            : base(owner)
        {
        }
        public MathInterval HiPeriodRange
        {
            get
            {
                MathInterval period;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeaturePoHiPeriodRange, out period);
                if (err != ErrorCode.Success)
                    period.Type = MathIntervalType.None;
                return period;
            }
        }
        public MathInterval LoPeriodRange
        {
            get
            {
                MathInterval period;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeaturePoLoPeriodRange, out period);
                if (err != ErrorCode.Success)
                    period.Type = MathIntervalType.None;
                return period;
            }
        }
    }
}
