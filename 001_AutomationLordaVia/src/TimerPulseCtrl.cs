using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;


namespace Automation.LordaVia
{
    /// <summary>
    /// Designer component that runs a counter channel as a timer/pulse output and raises TimerTick
    /// on each counter overflow event.
    /// </summary>
    [DesignTimeVisible(true)]
    [Designer("Automation.LordaVia.Design.TimerPulseDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("TimerTick")]
    [ToolboxBitmap(typeof(TimerPulseCtrl), "Icon.TimerPulseCtrl.bmp")]
    public class TimerPulseCtrl : CntrCtrlBase
    {
        protected TimerPulseFeatures m_features = null;

        /// <summary>
        /// The default of 10 is replaced by the device's value when the counter initializes.
        /// </summary>
        protected double m_frequency = 10;
        protected bool m_running = false;
        protected event System.EventHandler<CntrEventArgs> m_timerTick;

        public TimerPulseCtrl()
        {
            m_features = new TimerPulseFeatures(this);
        }

        public TimerPulseCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            m_features = new TimerPulseFeatures(this);
        }

        [Browsable(false)]
        public TimerPulseFeatures Features
        {
            get { return m_features; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The frequency of the timer/pulse.")]
        public double Frequency
        {
            get
            {
                return m_frequency;
            }
            set
            {
                // Needs an initialized device and a selected channel; otherwise it throws.
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                // Exact double comparison; only a changed value restarts the counter, and the
                // device may round what is kept.
                if (m_frequency != value)
                {
                    m_frequency = value;
                    StartCounter(true);
                }
            }
        }
        /// <summary>
        /// Misspelled alias kept for callers that use this name; hidden from designers and
        /// IntelliSense.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public double Frequecny
        {
            get { return Frequency; }
            set { Frequency = value; }
        }
        public override bool Running
        {
            get { return m_running; }
        }
        [Category("Counter Events")]
        public event System.EventHandler<CntrEventArgs> TimerTick
        {
            add
            {
                // The native event is registered only on the first subscriber, so it is never
                // registered twice.
                bool abscent = (m_timerTick == null);
                m_timerTick += value;
                if (abscent && Channel >= 0)
                {
                    // Each channel has its own overflow event id, offset from the counter-0 id by
                    // the channel number.
                    ErrorCode errorCode = RegisterNativeEvent((EventId)(EventId.EVT_TMR_CNT0_OVERFLOW + Channel),
                        new NativeEventHandler(OnNativeEvents));
                    if (errorCode == ErrorCode.Success)
                    {
                        // The counter is restarted only after a successful registration, so ticks
                        // begin once a handler is attached.
                        StartCounter(true);
                    }
                }
            }
            remove
            {
                m_timerTick -= value;
                // The native event is unregistered once the last handler is removed.
                if (Channel >= 0 && m_timerTick == null)
                {
                    UnregisterNativeEvent((EventId)(EventId.EVT_TMR_CNT0_OVERFLOW + Channel),
                        new NativeEventHandler(OnNativeEvents));
                }
            }
        }
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.TimerPulse;
        }
        protected override CntrFeatures GetFeatures()
        {
            return m_features;
        }
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing is saved in demo mode or before initialization.
            if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Demo)
            {
                return;
            }
            info.AddValue("frequency", m_frequency);
        }
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == DeviceMode.Demo)
            {
                return;
            }
            // A missing key keeps the current frequency.
            try
            {
                m_frequency = info.GetDouble("frequency");
            }
            catch (SerializationException)
            {

            }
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
                // Loads the device's frequency for this channel, replacing the default.
                GetPropValueNth(PropertyId.CFG_TmrFrequencyOfCounters, Channel, ref m_frequency);

                // Existing subscribers are re-registered when the device is initialized and
                // dropped when it is released.
                if (m_timerTick != null)
                {
                    RegisterNativeEvent((EventId)(EventId.EVT_TMR_CNT0_OVERFLOW + Channel),
                        new NativeEventHandler(OnNativeEvents));
                }
            }
            else if (m_timerTick != null)
            {
                UnregisterNativeEvent((EventId)(EventId.EVT_TMR_CNT0_OVERFLOW + Channel),
                    new NativeEventHandler(OnNativeEvents));
            }

            return ErrorCode.Success;
        }
        protected override ErrorCode StartCounter(bool start)
        {
            if (this.Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            // A running channel is reset before its frequency changes.
            if (m_running)
            {
                ((LordaViaCntr)Module).Reset(Channel, 1);
                m_running = false;
            }

            ErrorCode err = SetPropValueNth(PropertyId.CFG_TmrFrequencyOfCounters, Channel, m_frequency);
            // Reads the frequency back unless the write was refused for lack of privilege, so the
            // field holds the value the device accepted.
            if (err != ErrorCode.ErrorPrivilegeNotHeld)
            {
                GetPropValueNth(PropertyId.CFG_TmrFrequencyOfCounters, Channel, ref m_frequency);
            }

            // Property errors are discarded; only the result of the start is returned.
            err = ErrorCode.Success;
            if (start && Enabled)
            {
                err = ((LordaViaCntr)Module).TimerPulseStart(Channel, 1);
                m_running = (err == ErrorCode.Success);
            }
            return err;
        }

        private void OnNativeEvents(EventId id)
        {
            // Events for other channels are ignored.
            if (id - EventId.EVT_TMR_CNT0_OVERFLOW == Channel)
            {
                // The delegate is copied to a local so an unsubscribe on another thread cannot
                // make it null between the check and the call.
                System.EventHandler<CntrEventArgs> handler = m_timerTick;
                if (handler != null)
                {
                    handler(this, new CntrEventArgs(Channel));
                    // The event flag is cleared only after the handlers return, and only when a
                    // handler exists.
                    Module.Event.ClearFlag(id);
                }
            }
        }
    }

    public sealed class TimerPulseFeatures : CntrFeatures
    {
        internal TimerPulseFeatures(TimerPulseCtrl owner)
            : base(owner)
        {
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete.")]
        public bool TimerEventSupported
        {
            get
            {
                // Always false; it is kept only so older callers still compile.
                return false;
            }
        }
        public MathInterval TimerFrequencyRange
        {
            get
            {
                MathInterval range;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeatureTmrFrequencyRange, out range);
                if (err != ErrorCode.Success)
                    range.Type = MathIntervalType.None;
                return range;
            }
        }


    }
}
