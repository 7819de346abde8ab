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
        protected PulseWidth m_pulseWidth;

        /// <summary>
        /// Channel wrappers are created on first access to Channels; the shared dataset holds the
        /// settings that are saved and restored. Both are null outside the initialized state.
        /// </summary>
        private PoChannel[] m_channels = null;
        private PoChannelDataSet m_chanDataset = null;

        public PwModulatorCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.ScePwModulator);
        }

        public PwModulatorCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.ScePwModulator);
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
                // Without a start channel the last periods known are reported.
                if (Initialized && ChannelStart >= 0)
                {
                    m_pulseWidth = Channels[ChannelStart].PulseWidth;
                }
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
                PulseWidth current = PulseWidth;
                if (current.HiPeriod != value.HiPeriod
                    || current.LoPeriod != value.LoPeriod)
                {
                    // The channel clamps the periods to the device ranges, so the getter may then
                    // return values the device adjusted.
                    Channels[ChannelStart].PulseWidth = value;
                    m_pulseWidth = Channels[ChannelStart].PulseWidth;
                    // Assigning true again makes the Enabled setter restart a running output with
                    // the new periods.
                    if (Enabled)
                    {
                        Enabled = true;
                    }
                }
            }
        }

        [Description("Pulse width modulation channel settings.")]
        public PoChannel[] Channels
        {
            get
            {
                // Returns null until initialized. The wrapper array is rebuilt lazily after every
                // re-initialize.
                if (!Initialized)
                {
                    return null;
                }
                if (m_channels == null)
                {
                    m_channels = new PoChannel[Features.ChannelCountMax];
                    IntPtr pChannels = TPwModulatorCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new PoChannel(this, m_chanDataset, TArray.getItem(pChannels, i));
                    }
                }
                return m_channels;
            }
        }

        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantPwmOut;
        }
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }

            IntPtr pChannels = TPwModulatorCtrl.getChannels(NativeCtrl);
            m_chanDataset = new PoChannelDataSet(pChannels);
            return true;
        }
        protected override void DeinitializeControl()
        {
            // The output is disabled in native code before the cached channels and dataset are
            // dropped.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
            m_channels = null;
            m_chanDataset = null;
            base.DeinitializeControl();
        }
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing is saved for a read-only device or before initialization, so a restore
            // leaves the periods as read from the device.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }
            PulseWidth pulseWidth = PulseWidth;
            info.AddValue("HiPeriod", pulseWidth.HiPeriod);
            info.AddValue("LoPeriod", pulseWidth.LoPeriod);
            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("chansGatePolarity", m_chanDataset.GatePolarity);
            info.AddValue("chansGated", m_chanDataset.Gated);
            info.AddValue("chansOutSignal", m_chanDataset.OutSignal);
        }
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }
            // Missing keys, as in data saved without periods, are ignored and the current periods
            // are kept. The periods go into the start channel's slot.
            try
            {
                m_pulseWidth.HiPeriod = info.GetDouble("HiPeriod");
                m_pulseWidth.LoPeriod = info.GetDouble("LoPeriod");
                if (ChannelStart >= 0)
                {
                    m_chanDataset.PulseWidth[ChannelStart] = m_pulseWidth;
                }
            }
            catch(SerializationException){}
            try
            {
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.GatePolarity = (int[])info.GetValue("chansGatePolarity", typeof(int[]));
                m_chanDataset.Gated = (bool[])info.GetValue("chansGated", typeof(bool[]));
                m_chanDataset.OutSignal = (int[])info.GetValue("chansOutSignal", typeof(int[]));
            }
            catch(SerializationException){}
            m_chanDataset.SaveTo(TPwModulatorCtrl.getChannels(NativeCtrl));
            if (Enabled)
            {
                Enabled = true;
            }
        }
    }
}
