/*
 * Designer component that drives timer/pulse counter channels through a native control, which each
 * constructor creates for the timer-pulse scenario. Once InitializeControl succeeds it builds a
 * dataset over the native channel array, and Channels then wraps each native channel once, sharing
 * that dataset. Frequency reads and writes the start channel, restarting a running counter on
 * change. Serialization saves the frequency and per-channel settings, and restore writes them back
 * to the native channels through the dataset. TimerTick bridges the native overflow event to
 * managed subscribers through one delegate kept for the control's lifetime.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;


namespace Automation.LordaVia
{
    /// <summary>
    /// TimerTick is set as the designer's default event.
    /// </summary>
    [DesignTimeVisible(true)]
    [Designer("Automation.LordaVia.Design.TimerPulseDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [DefaultEvent("TimerTick")]
    [ToolboxBitmap(typeof(TimerPulseCtrl), "Icon.TimerPulseCtrl.bmp")]
    public class TimerPulseCtrl : CntrCtrlBase
    {
        /// <summary>
        /// The default of 10 is reported until a start channel is selected; after that the
        /// frequency is read from the start channel.
        /// </summary>
        protected double m_frequency = 10;
        /// <summary>
        /// Backing delegate for TimerTick; null means no subscribers, which the accessors use to
        /// decide when to register or unregister the native handler.
        /// </summary>
        protected event System.EventHandler<CntrEventArgs> m_timerTick;

        /// <summary>
        /// Channel wrappers are created on first access to Channels; the shared dataset holds the
        /// settings that are saved and restored. Both are null outside the initialized state.
        /// </summary>
        private TmrChannel[] m_channels = null;
        private TmrChannelDataSet m_chanDataset = null;
        /// <summary>
        /// One delegate instance, created in each constructor, is passed to both addEventHandler
        /// and removeEventHandler, and this field keeps it referenced while native code may call
        /// it.
        /// </summary>
        private CntrEventDelegate m_nativeDelegate;

        public TimerPulseCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceTimerPulse);
            m_nativeDelegate = new CntrEventDelegate(OnNativeEvents);
        }

        public TimerPulseCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceTimerPulse);
            m_nativeDelegate = new CntrEventDelegate(OnNativeEvents);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The frequency of the timer/pulse.")]
        public double Frequency
        {
            get
            {
                // The start channel is read live on each access and the result is cached in
                // m_frequency.
                if (Initialized && ChannelStart >= 0)
                {
                    m_frequency = Channels[ChannelStart].Frequency;
                }
                return m_frequency;
            }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                // The comparison goes through the getter, so it checks against the channel's
                // current frequency; an equal value writes nothing and causes no restart.
                if (Frequency != value)
                {
                    Channels[ChannelStart].Frequency = value;
                    // Re-read after the write so m_frequency holds what the channel reports, which
                    // may differ from the value assigned.
                    m_frequency = Channels[ChannelStart].Frequency;
                    // Assigning true again makes the Enabled setter restart a running counter
                    // with the new frequency.
                    if (Enabled)
                    {
                        Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Alias that forwards both ways to Frequency; it is hidden from the property grid, from
        /// editor browsing and from designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public double Frequecny
        {
            get { return Frequency; }
            set { Frequency = value; }
        }
        [Description("Timer/pulse channel settings.")]
        public TmrChannel[] Channels
        {
            get
            {
                // Returns null rather than throwing before initialization, so callers that index
                // it must check Initialized first.
                if (!Initialized)
                {
                    return null;
                }
                if (m_channels == null)
                {
                    // Built once per initialization: one wrapper per channel up to
                    // Features.ChannelCountMax, each bound to its native item and to the shared
                    // dataset. DeinitializeControl clears this cache, so the next initialization
                    // rebuilds it.
                    m_channels = new TmrChannel[Features.ChannelCountMax];
                    IntPtr pChannels = TTimerPulseCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new TmrChannel(this, m_chanDataset, TArray.getItem(pChannels, i));
                    }
                }
                return m_channels;
            }
        }
        [Category("Counter Events")]
        public event System.EventHandler<CntrEventArgs> TimerTick
        {
            add
            {
                // The native event is registered only on the first subscriber, so it is never
                // registered twice. The ticks of every channel of the control come through the
                // counter-0 id; the event arguments name the channel.
                bool first = (m_timerTick == null);
                m_timerTick += value;
                if (first)
                {
                    TDaqCtrlBase.addEventHandler(NativeCtrl, EventId.EVT_TMR_CNT0_OVERFLOW, m_nativeDelegate, IntPtr.Zero);
                }
            }
            remove
            {
                // Removing with no subscribers returns early, so the native handler is never
                // unregistered when it was never registered.
                if (m_timerTick == null)
                {
                    return;
                }
                m_timerTick -= value;
                if (m_timerTick == null)
                {
                    // The native handler is dropped only once the last subscriber has left.
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, EventId.EVT_TMR_CNT0_OVERFLOW, m_nativeDelegate, IntPtr.Zero);
                }
            }
        }
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.TimerPulse;
        }
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }

            // The dataset is built only after base initialization succeeds; Channels hands it to
            // every wrapper, so it must exist before Channels is first read.
            IntPtr pChannels = TTimerPulseCtrl.getChannels(NativeCtrl);
            m_chanDataset = new TmrChannelDataSet(pChannels);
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
            // Nothing is saved for a read-only device or before initialization.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }
            // Frequency reads the start channel live when one is selected, so the saved value is
            // the current device frequency.
            info.AddValue("frequency", Frequency);
            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("chansFrequency", m_chanDataset.Frequency);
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
            // A missing key keeps the current frequency. The single frequency goes into the
            // start channel's slot; the per-channel arrays below replace it when present.
            try
            {
                m_frequency = info.GetDouble("frequency");
                if (ChannelStart >= 0)
                {
                    // For example, with ChannelStart 2 and a saved frequency of 500, Frequency[2]
                    // becomes 500.
                    m_chanDataset.Frequency[ChannelStart] = m_frequency;
                }
            }
            catch (SerializationException)
            {

            }
            // All five arrays share one try block, so a missing key stops the remaining reads:
            // arrays assigned before it stay replaced and the rest keep their current values.
            try
            {
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.Frequency = (double[])info.GetValue("chansFrequency", typeof(double[]));
                m_chanDataset.GatePolarity = (int[])info.GetValue("chansGatePolarity", typeof(int[]));
                m_chanDataset.Gated = (bool[])info.GetValue("chansGated", typeof(bool[]));
                m_chanDataset.OutSignal = (int[])info.GetValue("chansOutSignal", typeof(int[]));
            }
            catch (SerializationException)
            {
            }
            // Writes the dataset to the native channel array after both restore blocks, so
            // whatever was restored is applied.
            m_chanDataset.SaveTo(TTimerPulseCtrl.getChannels(NativeCtrl));
            if (Enabled)
            {
                // Reassigning true restarts a running counter so it picks up the restored
                // settings.
                Enabled = true;
            }
        }

        private void OnNativeEvents(IntPtr sender, ref TCntrEventArgs args, IntPtr userParam)
        {
            // Copying to a local before the null check means a subscriber removed on another
            // thread between the check and the call cannot leave a null delegate to invoke.
            System.EventHandler<CntrEventArgs> handler = m_timerTick;
            if (handler != null)
            {
                // Raised with this control as sender; the native id and channel are copied into a
                // managed CntrEventArgs.
                handler(this, new CntrEventArgs(args.Id, args.Channel));
            }
        }
    }
}
